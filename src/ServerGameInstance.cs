using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Match record as sent by the server, plus client-only state and a locally cached window of turn
/// history; fields prefixed 1 belong to the owner (player1), 2 to the invitee.
/// </summary>
public class ServerGameInstance {
  public ServerGameInstance() {}
  
  // member vars from server
  public string _id;
  public string user1;
  public string user2;
  public string _user1;
  public string _user2;
  public string faction1;
  public string faction2;
  public string skin1;
  public string skin2;
  public string powerup1;
  public string powerup2;
  public int numTurns;        // 1-indexed, so if turns.Count == 0 then numTurns == 1
  public bool accepted;       // only set false in the case of an invited player who hasn't yet accepted
  public bool resigned;       // user resigned from the game
  public bool expired;        // game was not started during the timelimit
  public int matchBonusCoins;
  public int earnedCoins1;
  public int earnedCoins2;
  public int completionCoins1;
  public int completionCoins2;
  public int cost1;
  public int cost2;
  public bool coinsDoubled1;
  public bool coinsDoubled2;
  public string lastActivity; // time of last turn, start of game, or invitation to game
  public string created;      // time when the game was created
  
  // client only
  public int winner = -1; // -1 => game in progress    0 => player1 won    1 => player2 won
  public int acknowledgedFinished = -1;     // -1 => no one has acknowledged that the completed state      0 => player1 has      1 => player2 has
  
  // turn data -- separated from the share ServerGameInstance to allow sharing
  private List<TurnData> turns;   // cached turn data that can be expanded from the server
  private int realFirstIndex;   // the lowest index possible for the currently loaded turn data.  GetTurn assumes that turns is an inc. sorted list.
  
  /// <summary>
  /// An unparsable or empty lastActivity leaves result at DateTime.MinValue rather than throwing.
  /// </summary>
  public DateTime LastActivity {
    get {
      DateTime result;
      DateTime.TryParse(lastActivity, out result);
      return result.ToUniversalTime();
    }
  }
  
  public string TimeSinceLastActivity {
    get {
      DateTime timeNow = DateTime.Now.ToUniversalTime();
      TimeSpan span = timeNow.Subtract(LastActivity);

      return Utility.FormatTimeSpan(span) + " ago";
    }
  }
  
  /// <summary>
  /// Whole seconds since last activity, rounded by Convert.ToInt32.
  /// </summary>
  public int TimeSinceLastActivityAnalytics {
    get {
      DateTime timeNow = DateTime.Now.ToUniversalTime();
      TimeSpan span = timeNow.Subtract(LastActivity);
      return Convert.ToInt32(span.TotalSeconds);
    }
  }
  
  /// <summary>
  /// Escaped so the id can be placed directly into a request URL.
  /// </summary>
  public string GameID {
    get {
      return WWW.EscapeURL(_id);
    }
  }
  
  public string MyUser {
    get {
      return IsOwner ? user1 : user2;
    }
  }
  
  public string OtherUser {
    get {
      return IsOwner ? user2 : user1;
    }
  }
  
  public string OtherUserId {
    get {
      return IsOwner ? _user2 : _user1;
    }
  }
  
  public string LosingUser {
    get {
      if (winner < 0) {
        return string.Empty;
      }
      else return winner == 0 ? user2 : user1;
    }
  }
  
  /// <summary>
  /// Ownership means the local user created the match; every My/Other property flips on this.
  /// </summary>
  public bool IsOwner {
    get {
      return _user1 == Server.localUser._id;
    }
  }
  
  /// <summary>
  /// Turn parity comes from TurnManager; the local player moves when their seat matches the seat
  /// due for numTurns.
  /// </summary>
  public bool IsMyTurn {
    get {
      bool player1Turn = TurnManager.ShouldBePlayer1Turn(numTurns);
      return IsOwner == player1Turn;
    }
  }
  
  public bool WaitingOnMyAccept {  // so you have to do something on this device
    get {
      return !IsOwner && !IsComplete && !accepted;
    }
  }
  
  /// <summary>
  /// An acknowledgedFinished value above 1 counts as acknowledged by both players.
  /// </summary>
  public bool WaitingOnMyAcknowledge {  // so you have to do something on this device
    get {
      if (acknowledgedFinished < 0) {
        return false;
      }
      else {
        int mySeat = IsOwner ? 0 : 1;
        bool iAcknowledged = acknowledgedFinished == mySeat || acknowledgedFinished > 1;
        return IsComplete && !iAcknowledged;
      }
    }
  }
  
  public bool IsWinner {
    get {
      return (IsOwner && winner == 0) || (!IsOwner && winner == 1);
    }
  }
  
  public bool IsComplete {
    get {
      return winner >= 0;
    }
  }
  
  public bool IsCompleteAndAcknowledged {
    get {
      return IsComplete && !WaitingOnMyAcknowledge;
    }
  }
  
  public Faction MyFaction {
    get {
      string factionId = IsOwner ? faction1 : faction2;
      return FactionList.GetFactionById(factionId);
    }
  }
  
  public Faction OtherFaction {
    get {
      string factionId = IsOwner ? faction2 : faction1;
      return FactionList.GetFactionById(factionId);
    }
  }
  
  public FactionSkin MyFactionSkin {
    get {
      string skinId = IsOwner ? skin1 : skin2;
      return MyFaction.GetSkinById(skinId);
    }
  }
  
  public FactionSkin OtherFactionSkin {
    get {
      string skinId = IsOwner ? skin2 : skin1;
      return OtherFaction.GetSkinById(skinId);
    }
  }
  
  /// <summary>
  /// A resigned game can be replayed only until this player acknowledges it; otherwise every game
  /// except a declined one allows replay.
  /// </summary>
  public bool AllowReplay {
    get {
      if (IsComplete && resigned) {
        return WaitingOnMyAcknowledge;
      }
      else {
        return !WasDeclined;
      }
    }
  }
  
  /// <summary>
  /// A finished game that never got past the first turn and was not resigned is treated as a
  /// declined invite.
  /// </summary>
  public bool WasDeclined {
    get {
      return IsComplete && numTurns <= 1 && !resigned;
    }
  }
  
  public int FirstParsedTurn {
    get {
      return realFirstIndex;
    }
  }
  
  public int NumParsedTurns {
    get {
      return turns.Count;
    }
  }
  
  /**
   * if both games are/are not complete, sort by which game has game info with prompts for the user,
   * then by the last time something has happened with the game, most recent first
   */
  public static int SortByStatusThenDate(ServerGameInstance a, ServerGameInstance b) {
    // Completed and acknowledged games go after all others.
    if (a.IsCompleteAndAcknowledged == b.IsCompleteAndAcknowledged) {
      if (!a.IsCompleteAndAcknowledged) {
        // games waiting on this user go first
        if (a.WaitingOnMyAccept != b.WaitingOnMyAccept) {
          return a.WaitingOnMyAccept ? -1 : 1;
        }
        if (a.WaitingOnMyAcknowledge != b.WaitingOnMyAcknowledge) {
          return a.WaitingOnMyAcknowledge ? -1 : 1;
        }
        if (a.IsMyTurn != b.IsMyTurn) {
          return a.IsMyTurn ? -1 : 1;
        }
      }
      // same status, sort by recency, most recent first
      return b.LastActivity.CompareTo(a.LastActivity);
    }
    return a.IsCompleteAndAcknowledged ? 1 : -1;
  }

  /// <summary>
  /// Only player1's side is filled in; the invitee's faction, skin and ids stay unset until the
  /// server supplies them.
  /// </summary>
  public static ServerGameInstance CreateInstanceForInvite(string inviteUsername, Game.GameSettings settings) {
    ServerGameInstance gameInst = new ServerGameInstance();
    gameInst.user1 = Server.localUser.username;
    gameInst._user1 = Server.localUser._id;
    gameInst.user2 = inviteUsername;
    gameInst.faction1 = settings.faction1.FactionId;
    gameInst.skin1 = settings.faction1.SkinId;
    // A missing powerup is sent as an empty string rather than null.
    gameInst.powerup1 = settings.powerup1 != null ? settings.powerup1.name : string.Empty;
    return gameInst;
  }
  
  /// <summary>
  /// Shares the same turn list object, so later turns added on either instance show up in both.
  /// </summary>
  public void UseTurnDataFromInstance(ServerGameInstance gameInst) {
    turns = gameInst.turns;
    realFirstIndex = gameInst.realFirstIndex;
  }
  
  public class ServerTurnData {
    public TurnData[] turns;
    public int numTurns;
  }
  public void ParseTurnData(string json) {
    ServerGameInstance.ServerTurnData data = JsonHelper.ToObject<ServerTurnData>(json);
    var parsedTurns = new List<TurnData>(data.turns);
    // Reversed so the list runs in ascending index order, which GetTurn relies on.
    parsedTurns.Reverse();
    
    // Union uses TurnData.Equals, so turns with an index already cached are dropped and existing
    // entries win; the merge is sorted so an earlier batch goes before the cached turns.
    turns = turns != null ? turns.Union(parsedTurns).OrderBy(turn => turn.index).ToList() : parsedTurns;
    realFirstIndex = turns != null && turns.Count > 0 ? turns[0].index : 0;
    
    // Basic consistency check, since this is a complicated algorithm in regards to how the data
    // can be accessed.  Hopefully it will help catch bugs that occurr as a result of changes to the UI/loading code
    // in the future.  In the case that it discovers bad data, it will wipe it out and try to start fresh.
    int prevIndex = realFirstIndex - 1;
    foreach (TurnData turn in turns) {
      if (turn.index != prevIndex + 1) {
        Debug.LogError("Gap in turns index!  turn.index: " + turn.index + "   expected: " + (prevIndex + 1));
        // On any gap the merged cache is discarded and only the newly parsed batch is kept.
        turns = parsedTurns;
        realFirstIndex = turns != null && turns.Count > 0 ? turns[0].index : 0;
        break;
      }
      prevIndex = turn.index;
    }
  }
  
  /// <summary>
  /// Assumes the turn continues the sequence; numTurns is advanced so IsMyTurn flips to the other
  /// player.
  /// </summary>
  public void AddTurn(TurnData turn) {
    if (turns == null) {
      turns = new List<TurnData>();
    }
    turns.Add(turn);
    numTurns++;
  }
  
  public TurnData GetTurn(int index) {
    if (turns == null) {
      return null;
    }
    
    // Fast path: with a contiguous ascending list, a turn's position is its index minus the first
    // loaded index.
    int turnIndex = index - realFirstIndex;
    if (turnIndex < 0 || turnIndex >= turns.Count) {
      Debug.LogError("Trying to get turn with invalid index! index: " + index + "  realFirstIndex: " + realFirstIndex + "  turnIndex: " + turnIndex + "   turns.Count:" + turns.Count);
      // Out-of-window or mismatched lookups fall back to a full scan and return null if the index
      // is absent.
      return LinearSearchTurns(index);
    }
    
    TurnData turn = turns[turnIndex];
    if (turn.index != index) {
      Debug.LogError(string.Format("TurnData's index ({0}) does not match the requested turn index ({1})!", turn.index, index));
      return LinearSearchTurns(index);
    }
    
    return turn;
  }
  
  private TurnData LinearSearchTurns(int index) {
    foreach (TurnData t in turns) {
      if (t.index == index) {
        return t;
      }
    }
    return null;
  }
  
  /// <summary>
  /// Also true when the last stored turn ends a round with scores that end the game, before the
  /// server has marked a winner.
  /// </summary>
  public bool IsCompleteOrWaitingOnComplete(ScoreManager scoreManager) {
    if (IsComplete) {
      return true;
    }
    else if (turns != null && turns.Count > 0) {
      // Round end is when numTurns is a multiple of MAX_TURNS_PER_ROUND.
      bool isRoundComplete = this.numTurns % TurnManager.MAX_TURNS_PER_ROUND == 0;
      TurnData lastTurn = turns[turns.Count-1];
      bool isGameComplete = scoreManager.WillScoresEndGame(lastTurn.score1, lastTurn.score2);
      if (isRoundComplete && isGameComplete) {
        // we need to sync back immediately back in this case so the GameController knows this game is complete
        // if we don't, it will invite submit the next move, even though it won't be valid
        scoreManager.SyncToTurnStateImmediate(lastTurn);
        return true;
      }
    }
    
    return false;
  }

}
