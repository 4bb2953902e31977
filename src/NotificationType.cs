/// <summary>
/// Lists the game events sent through the notification center, covering boat spawning and
/// launching, turns and scoring, round and game flow, replays, control modes, powerups, tutorial
/// steps and platform social sign-in.
/// </summary>
public enum NotificationType
{
	None,
	
	OnBoatSpawn,
	OnBoatLaunch,
	OnRestartLevel,
	OnAnchor,
	
	OnRoundOver,
	OnStartPullback,
	OnPlayHitReactVoice,
	OnTurnFinished,
	OnScoreAdded,
	
	OnFall,
	OnRoundIntroStart,
	OnRoundIntroComplete,
	OnPlayer1TurnStarted,
	OnPlayer2TurnStarted,
	OnGameOver,
	OnReturnMainMenu,
	OnStartGame,
	OnStartMainMenuFade,
	OnDisplayWaitBanner,
	OnResetGameState,
	OnReplayStart,
	OnReplayEnd,
	OnBoatPlaced,
	OnLoggedOut,
	OnHideWaitBanner,
	OnGameUpdated,
	OnStartControlModeFire,
	OnStartControlModePlace,
	OnStopControlModeFire,
	OnToggleControlMode,
	OnLaunchedBoatStopped,
	OnTurnStarted,
	OnPostTurnFinished,
	OnBoatScoreChanged,
	OnBoatSpawnPlayerControlled,
	OnPowerupBecameAvailable,
	OnPowerupActivated,
	OnScoreSyncInitial,
	OnTutorialMoveStart,
	OnTutorialMoveComplete,
	OnTutorialLaunchStart,
	OnTutorialLaunchComplete,
	OnTutorialPowerupStart,
	OnTutorialPowerupComplete,
	OnTurnSubmitError,
	OnPowerupBecameUnavailable,
	OnStartViewBoard,
	OnStopViewBoard,
	OnPlatformSocialAuthChange,
	OnPlatformSocialFriendsLoadComplete,
	
	/// <summary>
	/// Comes after the last event, so its value equals the count of entries before it, None
	/// included.
	/// </summary>
	TotalNotifications
}
