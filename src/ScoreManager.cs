/*
 * Keeps the two players' running totals. At the end of a turn it adds each player's summed boat
 * deltas, read from the BoatManager's per-player score components, and then replaces both totals
 * with the turn data's scores when turn data is given. Setup must be called first, because
 * FinishTurn and ScoreChangeThisRound read the components through boatManager. Totals are zeroed
 * on game start and on return to the main menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScoreManager : MonoBehaviour
{
	private const int DEFAULT_SCORE_TO_WIN = 21; // 3 towers Tx > Tz > Tx strategy w/ max score of 7 per boat
	private BoatManager boatManager;

	private int scoreP1;
	private int scoreP2;
	int scoreToWin = DEFAULT_SCORE_TO_WIN;


	public bool ShouldEndGame { get { return WillScoresEndGame(scoreP1, scoreP2); } }
	public int WinnerIndex {
		get {
			if (!ShouldEndGame) {
				return -1;
			}

			// A tie never gets here, because ShouldEndGame is false whenever the scores are equal.
			return (scoreP2 > scoreP1) ? 1 : 0;
		}
	}

	public int P1ScoreDiff { get { return scoreP1 - scoreP2; } }
	public int P2ScoreDiff { get { return scoreP2 - scoreP1; } }

	public int ScoreChangeThisRound {
		get {
			int deltaP1 = CalculateBoatDeltaScoresForPlayer(0);
			int deltaP2 = CalculateBoatDeltaScoresForPlayer(1);
			// Only the size of the gap is kept: deltas of 5 and 2 give 3, and so do 2 and 5.
			return Mathf.Abs(deltaP1 - deltaP2);
		}
	}

	void Awake()
	{
		NotificationCenter.AddListener(OnResetGameState, NotificationType.OnResetGameState);
		NotificationCenter.AddListener(OnStartGame, NotificationType.OnStartGame);
		NotificationCenter.AddListener (OnReturnMainMenu, NotificationType.OnReturnMainMenu);
	}

	void OnDestroy()
	{
		NotificationCenter.RemoveListener(OnResetGameState, NotificationType.OnResetGameState);
		NotificationCenter.RemoveListener(OnStartGame, NotificationType.OnStartGame);
		NotificationCenter.RemoveListener (OnReturnMainMenu, NotificationType.OnReturnMainMenu);
	}

	public void Setup(BoatManager boatManager)
	{
		this.boatManager = boatManager;
	}

	public bool WillScoresEndGame(int s1, int s2)
	{
		// A player needs scoreToWin or more and must not be tied. At 21 to 21 play goes on; at 23
		// to 21 the game ends.
		return Mathf.Max(s1, s2) >= scoreToWin && s1 != s2;
	}

	public int GetScoreForPlayer(bool player1)
	{
		return (player1) ? scoreP1 : scoreP2;
	}

	private void OnStartGame(Notification notify)
	{
		scoreP1 = 0;
		scoreP2 = 0;
	}

	private void OnResetGameState(Notification notify)
	{
	}

	private void OnReturnMainMenu(Notification note)
	{
		scoreP1 = 0;
		scoreP2 = 0;
	}

	public void StartTurn()
	{
	}

	public void FinishTurn(TurnData turnData)
	{
		int deltaP1 = CalculateBoatDeltaScoresForPlayer(0);
		int deltaP2 = CalculateBoatDeltaScoresForPlayer(1);

		this.scoreP1 += deltaP1;
		this.scoreP2 += deltaP2;

		// When turnData is not null, this overwrites the sums just added with score1 and score2.
		SyncScoresToTurnData(turnData);
	}

	private int CalculateBoatDeltaScoresForPlayer(int player)
	{
		int score = 0;
		foreach(ScoreComponent scoreComp in boatManager.ScoreComponents[player]) {
			// Null entries in the component list are skipped and add nothing.
			if (scoreComp == null) {
				continue;
			}
			score += scoreComp.DeltaScore;
		}

		return score;
	}

	private void SyncScoresToTurnData(TurnData turnData)
	{
		if (turnData == null) {
			return;
		}

		scoreP1 = turnData.score1;
		scoreP2 = turnData.score2;
	}

	public void PopulateTurnData(TurnData turnData)
	{
		turnData.SetScoreData(scoreP1, scoreP2);
	}

	public void SyncToTurnState(TurnData turnData, bool isInitial)
	{
		// The scores are applied two fixed updates later, not now; SyncToTurnStateImmediate
		// applies them at once.
		StartCoroutine(DelayedSyncScoresToTurn(turnData, isInitial));
	}

	private IEnumerator DelayedSyncScoresToTurn(TurnData turnData, bool isInitial)
	{
		// Score comps may not be initialized when delayed coroutine actually triggers
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();

		SyncScoresToTurnData(turnData);

		// Update fourman indicators in the case the boat data has been loaded later than start game.
		if (isInitial) {
			Notification notify = new Notification(NotificationType.OnScoreSyncInitial);
			NotificationCenter.PostNotification(notify);
		}
	}

	public void SyncToTurnStateImmediate(TurnData turnData)
	{
		SyncScoresToTurnData(turnData);
	}
}
