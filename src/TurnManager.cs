/*
 * Runs a two-player turn-based match in which each turn spawns and launches a boat: GameLoop
 * repeats DoSingleTurn until the game ends, and each turn runs StartTurn, waits for the launch
 * notification and for boats and powerups to settle, then runs FinishTurn. One turnIndex counts
 * every turn played, and the round, the turn within the round and whose turn it is are all derived
 * from it, with the first player swapping each round. Each launch appends a TurnData record to
 * cachedTurnDatas; FinishTurn fills it from the boat, score and powerup managers and, online,
 * batches it and posts it to the server. Online games poll the server while waiting for the
 * opponent, then replay the recorded turns by syncing the managers to each stored TurnData. Every
 * server call shares the serverRequestComplete flag: the request clears it, the callback sets it,
 * and coroutines spin until it is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton component, published through the static instance in Awake. All per-match state lives
/// here and is cleared by ResetAll.
/// </summary>
public class TurnManager : MonoBehaviour {
    // Public management
    public static TurnManager instance;

    /// <summary>
    /// Static but not readonly. MAX_TURNS_PER_ROUND is computed from it once, when the type is
    /// initialized, so assigning this field later leaves the round length unchanged.
    /// </summary>
    public static int NUM_BOATS_PER_PLAYER = 4;
    /// <summary>
    /// With 4 boats each, a round is 8 turns, alternating between the two players.
    /// </summary>
    public static int MAX_TURNS_PER_ROUND = NUM_BOATS_PER_PLAYER * 2;

    /// <summary>
    /// Absolute turn counter across all rounds. It is incremented only at the end of FinishTurn's
    /// normal path, so a redone turn keeps its index.
    /// </summary>
    public int turnIndex { get; private set; }

    /// <summary>
    /// Lags behind turnIndex / MAX_TURNS_PER_ROUND until SetupForNextRound increments it, and
    /// IsRoundOver detects that gap.
    /// </summary>
    public int round { get; private set; }

    /// <summary>
    /// Set by OnBoatLaunch and cleared in StartTurn and SetupForNextRound. DoSingleTurn waits on it
    /// before checking whether the boats have stopped.
    /// </summary>
    public bool hasLaunched { get; private set; }
    /// <summary>
    /// Set one frame into FinishTurn, including on the redo path, and cleared in StartTurn.
    /// </summary>
    public bool turnFinished { get; private set; }

    /// <summary>
    /// Set from the OnBoatSpawn notification. It is used for the end-of-turn voice line, and
    /// FinishTurn reads its score in the tutorial.
    /// </summary>
    public GameObject lastSpawnedBoat { get; private set; }

    /// <summary>
    /// Example: turnIndex 11 gives 11 % 8 = 3, the fourth turn of round 1.
    /// </summary>
    public int TurnThisRound { get { return this.turnIndex % MAX_TURNS_PER_ROUND; } }

    // Check this if we just need to know who's turn it is
    public bool IsPlayer1Turn { get { return this.TurnThisRound % 2 == this.firstPlayerThisRound; } }

    /// <summary>
    /// Player 1 maps to 0 and player 2 maps to 1.
    /// </summary>
    public int ActivePlayer { get { return this.IsPlayer1Turn ? 0 : 1; } }

    /// <summary>
    /// In a demo game both sides are AI. In single player only player 2 is AI.
    /// </summary>
    public bool IsActivePlayerAI {
        get {
            return Game.IsDemoGame || (Game.IsSinglePlayerGame && !this.IsPlayer1Turn);
        }
    }

    public FactionSkinSelection ActivePlayerFaction {
        get {
            return this.IsPlayer1Turn ? Game.Faction1 : Game.Faction2;
        }
    }

    /// <summary>
    /// True from the moment FinishTurn stores a redo's powerup data until PopulateLastTurnData
    /// moves it into the next finished turn's record.
    /// </summary>
    public bool IsRedoTurn {
        get {
            return !string.IsNullOrEmpty(this.cachedRedoData);
        }
    }

    // Game components
    public BoatManager boatManager;
    /// <summary>
    /// Set up with boatManager in Awake, so both must be assigned before this component wakes.
    /// </summary>
    public ScoreManager scoreManager;
    public PowerupManager powerupManager;

    // Internal vars
    int firstPlayerThisRound;

    /// <summary>
    /// Cleared by PlayRoundIntro and set by the OnRoundIntroComplete notification. The intro
    /// coroutine waits until it becomes true.
    /// </summary>
    bool roundIntroComplete;

    /// <summary>
    /// Holds the powerup that asked for the current turn to be redone. It is set through
    /// TriggerRedoTurn and cleared when its indicator is shown in StartTurn, or in FinishTurn
    /// during an online replay.
    /// </summary>
    Powerup redoPowerup;

    // Used by both online and pass n play, for our AI single player to store state across turns
    public int numPerfectLaunchesP1 { get; private set; }

    // online game mode vars
    public bool refreshGameImmediately = false;

    // game was restored and we're currently replaying it
    public bool isDoingReplay { get; private set; }

    // replay mode trying to catch up to last or our own turn
    public int replayTurnIndex { get; private set; }

    /// <summary>
    /// Count of the recorded turns still to replay. SyncToOnlineGameState sets it and
    /// FinishReplayedTurn counts it down.
    /// </summary>
    private int numTurnsToReplay = 0;

    /// <summary>
    /// Shared completion flag for every server call. Each Post/Request method sets it false and its
    /// callback sets it true, so two requests in flight would overwrite each other's signal.
    /// </summary>
    private bool serverRequestComplete = false;

    /// <summary>
    /// Powerup data saved from a redone turn, so that it still reaches the server with the turn
    /// that replaces it.
    /// </summary>
    private string cachedRedoData;

    private List<TurnData> cachedTurnDatas = new List<TurnData>();
    /// <summary>
    /// The getter returns the newest record and throws if the list is empty. The setter appends
    /// rather than replaces, so each assignment adds one turn.
    /// </summary>
    private TurnData LastTurnData {
        get { return this.cachedTurnDatas[this.cachedTurnDatas.Count - 1]; }
        set { this.cachedTurnDatas.Add(value); }
    }

    #region MonoBehaviour
    /// <summary>
    /// Listeners registered here are removed in OnDestroy with the same handler and type pairs.
    /// </summary>
    void Awake() {
        TurnManager.instance = this;

        NotificationCenter.AddListener(OnStartGame, NotificationType.OnStartGame);
        NotificationCenter.AddListener(OnReturnMainMenu, NotificationType.OnReturnMainMenu);
        NotificationCenter.AddListener(OnBoatLaunch, NotificationType.OnBoatLaunch);
        NotificationCenter.AddListener(OnBoatSpawn, NotificationType.OnBoatSpawn);
        NotificationCenter.AddListener(OnRoundIntroComplete, NotificationType.OnRoundIntroComplete);

        // The score manager is linked to the boat manager before any notification can start a
        // game.
        this.scoreManager.Setup(this.boatManager);
    }

    void OnDestroy() {
        NotificationCenter.RemoveListener(OnStartGame, NotificationType.OnStartGame);
        NotificationCenter.RemoveListener(OnReturnMainMenu, NotificationType.OnReturnMainMenu);
        NotificationCenter.RemoveListener(OnBoatLaunch, NotificationType.OnBoatLaunch);
        NotificationCenter.RemoveListener(OnBoatSpawn, NotificationType.OnBoatSpawn);
        NotificationCenter.RemoveListener(OnRoundIntroComplete, NotificationType.OnRoundIntroComplete);
    }

    // Use this for initialization
    void Start() {

    }
    #endregion

    #region Notification Handlers
    /// <summary>
    /// Clears all match state before starting the loop, so a new game never inherits turn counts or
    /// cached turns.
    /// </summary>
    private void OnStartGame(Notification notify) {
        this.ResetAll();

        StartCoroutine(this.GameLoop(false));
    }

    // Sets up replay or non-online gameplay from scratch
    IEnumerator GameLoop(bool skipReplay) {
        // For online games, turn, round and board state are first restored from the server
        // instance, which may enter replay mode.
        if (Game.IsOnlineGame) {
            this.SyncToOnlineGameState(skipReplay);
        }

        // The resign state is read once, before the loop. After that, resigning ends the loop
        // through IsGameOver.
        bool resigned = Game.IsOnlineGame && Game.OnlineGameInstance.resigned;

        while (!this.IsGameOver() && !resigned) {
            yield return StartCoroutine(this.DoSingleTurn());
        }

        if (this.IsGameOver()) {
            // A game already complete on the server, or still replaying, is not submitted again.
            bool isReplay = this.isDoingReplay
                || (Game.IsOnlineGame && Game.OnlineGameInstance.IsComplete);
            if (Game.IsOnlineGame && !isReplay) {
                Game.OnlineGameInstance.winner = this.scoreManager.WinnerIndex;
                // Only a live online game that ends on this device reports the winner to the
                // server.
                yield return StartCoroutine(this.SubmitGameOverToServer());
            } else if (Game.IsOnlineGame
                && Game.OnlineGameInstance.IsComplete
                && !Game.OnlineGameInstance.IsCompleteAndAcknowledged) {
                // A game the server already finished but this player has not acknowledged gets an
                // acknowledge call instead.
                yield return StartCoroutine(this.SubmitAcknowledgeGameOverToServer());
            } else if (!Game.IsOnlineGame) {
                AnalyticsHelper.CachedLastActivity = 0;
                AnalyticsHelper.PostFinishGameAnalytics();
            }

            // This counter is incremented for every game that ends by game over, whatever branch
            // ran above.
            RateAppHelper.NumGamesPlayedThisVersion++;

            Notification notify = new Notification(NotificationType.OnGameOver, this);
            NotificationCenter.PostNotification(notify);
        }
    }

    /// <summary>
    /// One full turn. An optional round intro, then start, wait for the launch, wait for boats and
    /// powerups to settle, the end-of-turn audio, finish, and the round outro when the round ends.
    /// </summary>
    IEnumerator DoSingleTurn() {
        // A pending redo keeps the intro from replaying when the first turn of a round is redone,
        // because turnIndex has not advanced.
        if (this.TurnThisRound == 0 && this.redoPowerup == null && !Game.IsTutorial) {
            yield return StartCoroutine(this.PlayRoundIntro());
        }

        yield return StartCoroutine(this.StartTurn());

        if (this.redoPowerup != null) {
            this.redoPowerup.Behavior.ShowConsumableIndicator(this.redoPowerup);
            this.redoPowerup = null;
        }
        // StartTurn can return after a resign, and in that case no launch will ever come.
        if (this.IsGameOver()) {
            yield break; //early out for resigns, etc...
        }

        // Wait for any interactive powerups
        while (!this.hasLaunched) {
            yield return null;
        }

        // The first stop check is not forced. The forced check below runs only when no redo was
        // triggered during the turn.
        yield return StartCoroutine(this.boatManager.PeriodicCheckStopped(forceStop: false));
        while (this.powerupManager.ShouldWaitToFinishTurn) {
            yield return null;
        }

        if (this.redoPowerup == null) {
            yield return StartCoroutine(this.boatManager.PeriodicCheckStopped(forceStop: true));

            // A score swing of 9 or more in the round plays the announcer, then pauses 2 seconds
            // before the stop voice.
            if (scoreManager.ScoreChangeThisRound >= 9) {
                Announcer.PlayGameChanger();
                yield return new WaitForSeconds(2f);
            }
            if (this.lastSpawnedBoat != null) {
                this.lastSpawnedBoat.GetComponent<VoiceComponent>().PlayStop(
                    this.powerupManager.HasActivatedPowerupThisTurn);
            }
            yield return StartCoroutine(this.boatManager.WaitForVoices());
        }

        // FinishTurn either advances turnIndex or, on a redo, leaves it unchanged so the next
        // DoSingleTurn repeats the same turn.
        yield return StartCoroutine(this.FinishTurn());

        // The outro is skipped on the final round, and GameLoop's game-over handling takes over.
        if (this.IsRoundOver() && !this.IsGameOver()) {
            yield return StartCoroutine(this.PlayRoundOutro());
            yield return StartCoroutine(this.SetupForNextRound());
        }
    }

    // Determine if we must play a round intro
    bool IsRoundOver() {
        // Because turnIndex advances at the end of each turn, the round is over once the index
        // crosses into the next block of 8.
        return this.TurnEndsRound(this.turnIndex);
    }

    bool TurnEndsRound(int turn) {
        // Example: with round 0, turn index 8 gives 8 / 8 = 1 > 0, so the round has ended. Index 7
        // gives 0, so it has not.
        return turn / MAX_TURNS_PER_ROUND > this.round;
    }

    bool IsGameOver() {
        // An online game the server reports as complete, or waiting on completion, ends on resign
        // or when the local index reaches the server's turn count. Otherwise the score manager
        // decides at a round boundary.
        if (Game.IsOnlineGame && Game.OnlineGameInstance.IsCompleteOrWaitingOnComplete(this.scoreManager)) {
            return Game.OnlineGameInstance.resigned || this.turnIndex >= Game.OnlineGameInstance.numTurns;
        } else {
            return this.IsRoundOver() && this.scoreManager.ShouldEndGame;
        }
    }
    bool IsGameOverNextTurn() {
        // Checks the index one past the current one. SubmitLastTurnsToServer calls it right after
        // a turn is added locally, but before turnIndex is incremented.
        return TurnEndsRound(this.turnIndex + 1) && this.scoreManager.ShouldEndGame;
    }

    /// <summary>
    /// Only records the powerup. DoSingleTurn and FinishTurn read it to skip the end-of-turn audio
    /// and roll the board back.
    /// </summary>
    public void TriggerRedoTurn(Powerup redo) {
        this.redoPowerup = redo;
    }

    IEnumerator PlayRoundIntro() {
        // The flag is cleared before the intro notification is posted, so a listener that
        // completes the intro during the post still releases the wait.
        this.roundIntroComplete = false;

        if (!this.roundIntroComplete) {
            Notification note = new Notification(NotificationType.OnRoundIntroStart, this);
            NotificationCenter.PostNotification(note);
        }

        while (!this.roundIntroComplete) {
            yield return null;
        }
    }

    void OnRoundIntroComplete(Notification notify) {
        this.roundIntroComplete = true;
    }

    IEnumerator PlayRoundOutro() {
        // A half-second pause before the round-over notification.
        yield return new WaitForSeconds(0.5f);

        Notification notify = new Notification(NotificationType.OnRoundOver);
        NotificationCenter.PostNotification(notify);
    }

    IEnumerator SetupForNextRound() {
        // Posts the reset notification without stopping an active replay, so replay can continue
        // across a round boundary.
        this.ResetGameState(stopReplay: false);

        this.round++;
        this.hasLaunched = false;
        // Swaps which player goes first. This matches CalcCurrentTurnForIndex, where even rounds
        // start with 0 and odd rounds with 1.
        this.firstPlayerThisRound = 1 - this.firstPlayerThisRound;
        yield return null;
    }

    IEnumerator StartTurn() {
        this.hasLaunched = false;
        this.turnFinished = false;

        // Online games that don't return control to us yet ... wait
        if (Game.IsOnlineGame
            && !Game.OnlineGameInstance.IsMyTurn
            && !Game.OnlineGameInstance.IsComplete) {
            // Polls the server until it is this player's turn or the game is complete, then
            // resyncs state.
            yield return StartCoroutine(this.WaitOnTurnFromServer());

            if (Game.OnlineGameInstance.resigned) {
                yield break;
            }
        }

        // The payload is the turn's position in the round, 0 for even and 1 for odd. It is not the
        // player index, which also depends on firstPlayerThisRound.
        Notification notify = new Notification(NotificationType.OnTurnStarted,
            this.TurnThisRound % 2 == 0 ? 0 : 1);
        NotificationCenter.PostNotification(notify);
        this.scoreManager.StartTurn();

        // No boat is spawned for an online player with an unknown faction, or after the first
        // tutorial turn.
        if (this.ShouldSpawnBoat()) {
            this.boatManager.SpawnBoat(this);
        }
        if (this.redoPowerup != null) {
            // The redo is consumed here, once its replacement turn has started.
            this.redoPowerup.Behavior.ShowConsumableIndicator(this.redoPowerup);
            this.redoPowerup = null;
        }
        yield return null;
    }

    bool ShouldSpawnBoat() {
        if (Game.IsOnlineGame) {
            // Online, the active side must have a known faction before a boat is spawned.
            if (this.ActivePlayerFaction.faction.IsUnknownFaction) {
                return false;
            }
        } else if (Game.IsTutorial) {
            // The tutorial spawns a boat only on turn 0.
            return this.turnIndex < 1;
        }
        return true;
    }

    IEnumerator FinishTurn() {
        // Waits one frame before marking the turn finished.
        yield return null;
        this.turnFinished = true;

        bool wantsRedoTurn = (this.redoPowerup != null);

        // The tutorial ignores powerup redos and repeats the turn whenever the last boat scored
        // less than 1.
        if (Game.IsTutorial) { // Only Tutorial Redoes Turns
            int score = this.lastSpawnedBoat.GetComponent<ScoreComponent>().Score;
            wantsRedoTurn = (score < 1);
        }

        if (wantsRedoTurn) {
            // In replays, the redo list controls the turns we repeat
            if (Game.IsOnlineGame && this.isDoingReplay) {
                // The recorded server turns already include the redo's outcome, so the replay just
                // drops the request and finishes normally.
                this.redoPowerup = null;
            } else {
                // Save powerup data to our internal cache so it's still sent to server
                this.powerupManager.PopulateTurnData(this.LastTurnData);
                // Kept aside because the record it came from is removed below.
                this.cachedRedoData = this.LastTurnData.powerupData;

                // An empty TurnData is used on the first turn of a round, so the board resets to a
                // round start.
                TurnData prevTurnState = new TurnData();
                if (this.TurnThisRound > 0) {
                    // Ask server or our internal cache for last turn data
                    if (Game.IsOnlineGame) {
                        ServerGameInstance game = Game.OnlineGameInstance;
                        // Online, the last turn the server knows about is the previous turn's
                        // state. Example: with 5 server turns, turn 4 is restored.
                        prevTurnState = game.GetTurn(game.numTurns - 1);
                    } else {
                        int turns = this.cachedTurnDatas.Count;
                        if (turns > 1) {
                            // Offline, the previous state is the record just before the current
                            // one, since the current one was appended at launch.
                            prevTurnState = this.cachedTurnDatas[turns - 2];
                        }
                    }
                }
                this.boatManager.SyncToTurnState(prevTurnState);
                // Drops the aborted turn's record, so the redo's launch appends a fresh one at the
                // same index.
                this.cachedTurnDatas.RemoveAt(this.cachedTurnDatas.Count - 1);
                yield break; // redo and terminate this coroutine
            }
        }

        Notification notify = new Notification(NotificationType.OnTurnFinished,
            this.TurnThisRound % 2 == 0 ? 0 : 1);
        NotificationCenter.PostNotification(notify);

        if (Game.IsOnlineGame) {
            // replaying?
            if (this.isDoingReplay) {
                // Applies the next recorded turn to the board instead of building new data.
                TurnData turnData = this.FinishReplayedTurn();

                // sync state
                yield return new WaitForFixedUpdate();
                yield return new WaitForFixedUpdate();
                yield return new WaitForFixedUpdate();

                // score animating for display at end of turn
                this.scoreManager.FinishTurn(turnData);
            } else {
                this.PopulateLastTurnData();
                // Not every finished turn is posted. Turns are batched until the server must hear
                // about them.
                yield return StartCoroutine(this.SubmitLastTurnsToServer());
            }
        } else {
            this.PopulateLastTurnData();
        }

        // Advanced only on the normal path. Round and game-over checks then see the new index.
        this.turnIndex++;
        notify = new Notification(NotificationType.OnPostTurnFinished);
        NotificationCenter.PostNotification(notify);
    }

    void PopulateLastTurnData() {
        // Each manager writes its part into the newest record. The score manager finishes the turn
        // before it writes its data.
        this.boatManager.PopulateTurnData(this.LastTurnData);
        this.scoreManager.FinishTurn(null);
        this.scoreManager.PopulateTurnData(this.LastTurnData);
        this.powerupManager.PopulateTurnData(this.LastTurnData);

        // Powerup data carried over from a redo replaces what the powerup manager just wrote, and
        // is then consumed.
        if (!string.IsNullOrEmpty(this.cachedRedoData)) {
            this.LastTurnData.powerupData = this.cachedRedoData;
            this.cachedRedoData = string.Empty;
        }
    }

    /// <summary>
    /// Waits up to 10 seconds in 0.5-second steps. Setting refreshGameImmediately from outside cuts
    /// the wait short. The flag is cleared on entry and on exit, so a request made before this wait
    /// began is ignored.
    /// </summary>
    IEnumerator GameRequestTimer() {
        this.refreshGameImmediately = false;

        float time = 0;
        while (time < 10f && !this.refreshGameImmediately) {
            yield return new WaitForSeconds(0.5f);
            time += 0.5f;
        }
        this.refreshGameImmediately = false;
    }

    IEnumerator WaitOnTurnFromServer() {
        Notification notify = new Notification(NotificationType.OnDisplayWaitBanner);
        NotificationCenter.PostNotification(notify);

        // Each pass waits, fetches the game instance, then waits for the shared flag. A failed
        // fetch leaves the instance as it was, so polling continues.
        while (!Game.OnlineGameInstance.IsMyTurn && !Game.OnlineGameInstance.IsComplete) {
            yield return StartCoroutine(this.GameRequestTimer());

            this.RequestGameData();
            while (!this.serverRequestComplete) {
                yield return null;
            }
            this.serverRequestComplete = false;
        }

        if (!Game.OnlineGameInstance.resigned) {
            // Once control returns, recent turn records are fetched, and the sync below can start
            // a replay of the opponent's turns.
            this.RequestTurnData();
            while (!this.serverRequestComplete) {
                yield return null;
            }
            this.serverRequestComplete = false;

            notify = new Notification(NotificationType.OnGameUpdated);
            NotificationCenter.PostNotification(notify);

            notify = new Notification(NotificationType.OnHideWaitBanner);
            NotificationCenter.PostNotification(notify);

            this.SyncToOnlineGameState(false);
            yield return null;
        } else {
            notify = new Notification(NotificationType.OnHideWaitBanner);
            NotificationCenter.PostNotification(notify);
        }
    }

    /// <summary>
    /// Jumps the turn counters to the first turn to replay. Turn data is then applied per turn in
    /// FinishReplayedTurn rather than from live launches.
    /// </summary>
    void StartReplay(int turnIndex) {

        this.CalcCurrentTurnForIndex(turnIndex);
        this.isDoingReplay = true;
        this.replayTurnIndex = turnIndex;

        Notification notify = new Notification(NotificationType.OnReplayStart);
        NotificationCenter.PostNotification(notify);
    }

    void StopReplay() {
        this.isDoingReplay = false;
        // -1 marks that no replay is running, as in ResetAll.
        this.replayTurnIndex = -1;

        Notification notify = new Notification(NotificationType.OnReplayEnd);
        NotificationCenter.PostNotification(notify);
    }

    /// <summary>
    /// Example: with 10 server turns and 2 to replay, the first call leaves 1 and loads turn 10 - 1
    /// - 1 = 8, and the second leaves 0, loads turn 9, and ends the replay.
    /// </summary>
    TurnData FinishReplayedTurn() {
        this.numTurnsToReplay--;

        ServerGameInstance gameInstance = Game.OnlineGameInstance;
        TurnData turnData = gameInstance.GetTurn(gameInstance.numTurns - this.numTurnsToReplay - 1);
        this.boatManager.SyncToTurnState(turnData);
        this.powerupManager.FinishReplayedTurn(turnData);

        if (this.numTurnsToReplay > 0) {
            this.replayTurnIndex++;
        } else {
            this.StopReplay();
        }

        return turnData;
    }

    /// <summary>
    /// Stops the running loop and turn, clears replay and board state, and restarts the loop with
    /// replay skipped, so the board is synced straight to the last server turn.
    /// </summary>
    public void SkipReplay() {
        this.StopAllCoroutines();
        this.ResetGameState();

        StartCoroutine(this.GameLoop(true));
    }
    #endregion

    #region Utility Functions
    /// <summary>
    /// Example: index 11 gives round 1, and because that round is odd, player index 1 goes first.
    /// </summary>
    void CalcCurrentTurnForIndex(int index) {
        this.turnIndex = index;
        this.round = this.turnIndex / MAX_TURNS_PER_ROUND;
        this.firstPlayerThisRound = (this.round % 2 == 0 ? 0 : 1);
    }

    /// <summary>
    /// Same rule as IsPlayer1Turn, but from an index alone. Example: turn 9 has turnThisRound 1 and
    /// round 1, so first player 1 gives true. Turn 8 gives 0 against 1, so false.
    /// </summary>
    public static bool ShouldBePlayer1Turn(int turnIndex) {
        int turnThisRound = turnIndex % MAX_TURNS_PER_ROUND;
        int round = turnIndex / MAX_TURNS_PER_ROUND;
        int firstPlayer = (round % 2 == 0 ? 0 : 1);

        return (turnThisRound % 2 == firstPlayer);
    }

    public int GetTurnsLeftThisRoundForPlayer(int player) {
        if (this.IsRoundOver() || this.IsGameOver()) {
            return 0;
        }

        bool wentFirst = this.firstPlayerThisRound == player;
        // Counts turns this player has used or is using, rounded by the halving below. Example:
        // the player who went first, at turn 0 before launching, has 0 + 0 + 1 = 1, giving 4 - 0 =
        // 4 left. After launching it is 2, giving 3.
        int turnsThisRound = this.TurnThisRound
            + (this.hasLaunched ? 1 : 0)
            + (wentFirst ? 1 : 0);
        return TurnManager.NUM_BOATS_PER_PLAYER - (turnsThisRound / 2);
    }

    void SyncToOnlineGameState(bool skipReplay) {
        ServerGameInstance game = Game.OnlineGameInstance;
        // A resigned game is never replayed.
        skipReplay |= Game.OnlineGameInstance.resigned;
        // Counters jump to the server's turn count, which a replay below may move back again.
        this.CalcCurrentTurnForIndex(game.numTurns);
        if (game.numTurns > 0) {
            // just in case hte setup state changes during play, make sure we store this
            TurnData turnData = game.GetTurn(game.numTurns - 1);

            // State from the last recorded turn is applied unless a replay is started below.
            if (!skipReplay) {
                // enter replay mode until we catch up to our last turn or last play
                if (game.IsMyTurn || game.IsComplete) {
                    this.numTurnsToReplay = 0;

                    // count number of turns to replay
                    for (int i = game.numTurns - 1;
                        TurnManager.ShouldBePlayer1Turn(i) != game.IsOwner;
                        i--) {

                        this.numTurnsToReplay++;
                    }

                    // some odd online games they resigned in a state where we didnt "replay" the single turn
                    // make sure we set it to the current so rest of game doesnt end up in a weird state
                    this.numTurnsToReplay = Mathf.Max(1, this.numTurnsToReplay);

                    // replay the last n turns this persons "turn"
                    this.StartReplay(game.numTurns - this.numTurnsToReplay);

                    // get state right before the replay turns begin
                    turnData = null;
                    // When the replay starts at turn 0, turnData stays null and no sync happens.
                    if (game.numTurns > this.numTurnsToReplay) {
                        turnData = game.GetTurn(game.numTurns - this.numTurnsToReplay - 1);
                    }
                }
            }

            if (turnData != null) {
                this.boatManager.SyncToTurnState(turnData);
                // A skipped replay of a finished game jumps the score straight to its value.
                // Otherwise it is synced with the flag set to true.
                if (skipReplay && game.IsComplete) {
                    this.scoreManager.SyncToTurnStateImmediate(turnData);
                } else {
                    this.scoreManager.SyncToTurnState(turnData, true);
                }
            }
        }
        this.powerupManager.SyncToOnlineGameState();
    }

    #endregion

    #region Server Communication
    IEnumerator SubmitLastTurnsToServer() {
        // A resigned game submits nothing, and the cached turns remain.
        if (Game.OnlineGameInstance.resigned) {
            yield break;
        }

        if (this.cachedTurnDatas == null || this.cachedTurnDatas.Count <= 0) {
            Debug.LogError("Trying to submit turn data to server but no data exists!");
            yield break;
        }

        // update game instaance before
        Game.OnlineGameInstance.AddTurn(this.LastTurnData);
        // Turns are posted only when the game is complete, will end after this turn, or control
        // passes to the opponent. Otherwise the record stays cached and is sent in the next batch.
        if (Game.OnlineGameInstance.IsComplete
            || this.IsGameOverNextTurn()
            || !Game.OnlineGameInstance.IsMyTurn) {
            this.PostLastTurnsToServer();
            while (!this.serverRequestComplete) {
                yield return null;
            }
        }
    }

    void PostLastTurnsToServer() {
        this.serverRequestComplete = false;

        StatusDialog.Show("Submitting\nTurn...");

        string url = "games/" + Game.OnlineGameInstance.GameID + "/turns";

        // Every cached turn since the last successful submit is sent in one array.
        string json = JsonHelper.ToJson(this.cachedTurnDatas.ToArray());
        Server.Post(url, json, this.OnTurnSubmitRequestComplete);
    }

    void OnTurnSubmitRequestComplete(string text, int status, bool timeout) {
        StatusDialog.Close();

        if (status != Server.HTTP_OK) {
            // A failed post keeps the cache and serverRequestComplete false, so the submit
            // coroutine keeps waiting until Retry succeeds.
            text += "\n\nSelect RETRY to send the request again or CANCEL to go back to the games list without submitting the turn.";
            MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.RetryCancel, this.MessageBoxSubmitTurnErrorCallback);
        } else {
            // The cache is cleared only after the server accepts the batch.
            this.cachedTurnDatas.Clear();
            this.serverRequestComplete = true;
            MainMenu.OnlineGamesList.UpdateActiveGame(Game.OnlineGameInstance);
        }
    }

    void MessageBoxSubmitTurnErrorCallback(int option) {
        if (option == (int)MessageBox.MessageBoxOption.Retry) {
            this.PostLastTurnsToServer();
        } else {
            Notification notify = new Notification(NotificationType.OnTurnSubmitError);
            NotificationCenter.PostNotification(notify);
            // Cancelling discards the unsent turns and hides the game.
            this.cachedTurnDatas.Clear();
            Game.HideGame(false);
        }
    }

    IEnumerator SubmitGameOverToServer() {
        // Captured before posting, because the instance is replaced by the server's response on
        // success.
        AnalyticsHelper.CachedLastActivity = Game.OnlineGameInstance.TimeSinceLastActivityAnalytics;

        this.PostGameOverToServer();
        while (!this.serverRequestComplete) {
            yield return null;
        }

        AnalyticsHelper.PostFinishGameAnalytics();
    }

    void PostGameOverToServer() {
        this.serverRequestComplete = false;

        StatusDialog.Show("Finishing\nGame...");

        string url = "games/" + Game.OnlineGameInstance.GameID + "/finish";
        // Flat key-value array holding the winner index, turned into the JSON body below.
        object[] body =
        {
            "winner", this.scoreManager.WinnerIndex
        };

        string jsonBody = JsonHelper.createFromArray(body);
        Server.Post(url, jsonBody, this.OnGameOverSubmitRequestComplete);
    }

    void OnGameOverSubmitRequestComplete(string text, int status, bool timeout) {
        StatusDialog.Close();

        if (status != Server.HTTP_OK) {
            text += "\n\nSelect RETRY to send the request again or CANCEL to go back to the games list without finishing the game.";
            MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.RetryCancel, this.MessageBoxSubmitGameOverErrorCallback);
        } else {
            // The server's copy of the finished game replaces the local instance.
            Game.OnlineGameInstance = JsonHelper.ToObject<ServerGameInstance>(text);
            MainMenu.OnlineGamesList.MoveToFinishedGames(Game.OnlineGameInstance);

            this.serverRequestComplete = true;
        }
    }

    void MessageBoxSubmitGameOverErrorCallback(int option) {
        if (option == (int)MessageBox.MessageBoxOption.Retry) {
            this.PostGameOverToServer();
        } else {
            Game.HideGame(false);
        }
    }

    IEnumerator SubmitAcknowledgeGameOverToServer() {
        this.PostAcknowledgeGameOverToServer();
        while (!this.serverRequestComplete) {
            yield return null;
        }
    }

    void PostAcknowledgeGameOverToServer() {
        this.serverRequestComplete = false;

        StatusDialog.Show("Finishing\nGame...");

        string url = "games/" + Game.OnlineGameInstance.GameID + "/acknowledge";
        Server.Post(url, this.OnAcknowledgeRequestComplete);
    }

    void OnAcknowledgeRequestComplete(string text, int status, bool timeout) {
        StatusDialog.Close();

        if (status != Server.HTTP_OK) {
            text += "\n\nSelect RETRY to send the request again or CANCEL to go back to the games list without finishing the game.";
            MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.RetryCancel, this.MessageBoxAcknowledgeErrorCallback);
        } else {
            // Only a visible game has its instance replaced. The coin analytics below use
            // whichever instance is current.
            if (Game.GameVisible) { // If not, our coins might not be correct here, just save state
                Game.OnlineGameInstance = JsonHelper.ToObject<ServerGameInstance>(text);
                MainMenu.OnlineGamesList.MoveToFinishedGames(Game.OnlineGameInstance);
            }

            AnalyticsHelper.PostAcquireCoinsAnalytics(Game.OnlineGameInstance);

            this.serverRequestComplete = true;
        }
    }

    void MessageBoxAcknowledgeErrorCallback(int option) {
        if (option == (int)MessageBox.MessageBoxOption.Retry) {
            this.PostAcknowledgeGameOverToServer();
        } else {
            Game.HideGame(false);
        }
    }

    void RequestGameData() {
        this.serverRequestComplete = false;

        string url = "games/" + Game.OnlineGameInstance.GameID;
        Server.Get(url, this.OnGameRequestComplete);
    }

    void RequestTurnData() {
        this.serverRequestComplete = false;

        StatusDialog.Show("Loading...");

        // The request asks for the last 2 turns.
        object[] args =
        {
            "numTurns", 2
        };

        string jsonBody = JsonHelper.createFromArray(args);
        string url = "games/" + Game.OnlineGameInstance.GameID + "/turns";
        Server.Get(url, jsonBody, this.OnTurnRequestComplete);
    }

    void OnGameRequestComplete(string text, int status, bool timeout) {
        // The flag is set before the status is checked, so errors also release the waiting loop,
        // which then polls again.
        serverRequestComplete = true;

        if (status != Server.HTTP_OK) {
            MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.Ok, this.MessageBoxErrorCallback);
        } else {
            ServerGameInstance game = JsonHelper.ToObject<ServerGameInstance>(text);
            // The fetched instance keeps the turn data already held locally before it replaces the
            // old instance.
            game.UseTurnDataFromInstance(Game.OnlineGameInstance);
            Game.OnlineGameInstance = game;
        }
    }

    void OnTurnRequestComplete(string text, int status, bool timeout) {
        serverRequestComplete = true;
        StatusDialog.Close();

        if (status != Server.HTTP_OK) {
            MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.Ok, this.MessageBoxErrorCallback);
        } else {
            Game.OnlineGameInstance.ParseTurnData(text);
        }
    }

    /// <summary>
    /// Closing the error dialog also releases any coroutine waiting on the shared flag.
    /// </summary>
    void MessageBoxErrorCallback(int option) {
        serverRequestComplete = true;
    }

    #endregion

    #region Internal State Management
    public void OnReturnMainMenu(Notification notify) {
        // Stops every running coroutine, including the game loop and any server waits, before
        // clearing state.
        this.StopAllCoroutines();
        this.ResetAll();
    }

    public void OnBoatLaunch(Notification notify) {
        // This flag releases DoSingleTurn's wait, and it is set during replays too.
        this.hasLaunched = true;

        // assemble the data for the current turn
        if (!this.isDoingReplay) {
            // The launch notification carries the boat object, and its child launch controls write
            // the launch values into the new record.
            GameObject go = notify.userInfo as GameObject;
            LaunchControlsComponent launch = go.GetComponentInChildren<LaunchControlsComponent>();

            TurnData nextTurn = new TurnData();
            nextTurn.index = this.turnIndex;
            launch.PopulateTurnLaunchData(nextTurn);
            // Appends a record, which FinishTurn and PopulateLastTurnData then fill in. During
            // replays no record is added.
            this.LastTurnData = nextTurn;

            // Keeping track of p1 perfect launches
            if (Game.IsSinglePlayerGame && this.IsPlayer1Turn && this.LastTurnData.WasPerfectLaunch()) {
                this.numPerfectLaunchesP1++;
            }

        }
    }

    private void OnBoatSpawn(Notification notify) {
        this.lastSpawnedBoat = notify.userInfo as GameObject;
    }

    void ResetAll() {
        this.ResetGameState();
        this.turnIndex = 0;
        this.round = 0;
        // -1 marks that no replay is running, matching StopReplay.
        this.replayTurnIndex = -1; // -1 == not in replay mode
        this.cachedTurnDatas.Clear();
        this.redoPowerup = null;
        this.cachedRedoData = string.Empty;
        this.firstPlayerThisRound = 0;
        this.numPerfectLaunchesP1 = 0;
    }

    /// <summary>
    /// Normally also ends any replay, which posts OnReplayEnd. SetupForNextRound passes false to
    /// keep a replay running.
    /// </summary>
    void ResetGameState(bool stopReplay = true) {
        if (stopReplay) {
            this.StopReplay();
        }

        Notification notify = new Notification(NotificationType.OnResetGameState);
        NotificationCenter.PostNotification(notify);
    }
    #endregion
}
