/*
 * Draws one entry in the online game list. UpdateFromGame stores a ServerGameInstance, and
 * UpdateLabels picks the card, tab and icon-overlay sprites from its state, using the sprite-name
 * fields set on the prefab. UpdateAvatar looks up the opponent in ServerUserCache and hides the
 * avatar until that user is cached, so it can be called again after the cache fills. A click
 * reloads the game through GameInstanceLoader and redraws from the loaded copy;
 * buttonRequestActive ignores further clicks until that load calls back.
 */
using UnityEngine;

public class ButtonOnlineGame : MonoBehaviour {
  public UISprite card;
  public UISprite cardTopTab;
  public UILabel playerName;
  public ScaleTextMaxWidth playerNameTextSizer;
  public UILabel lastActivityLabel;
  public UITextureInstanced playerAvatar;
  public UITextureInstanced iconLeft;
  public UITextureInstanced iconRight;
  public UISprite iconLeftOverlay;
  public UISprite iconRightOverlay;
  
  // cached sprite / texture references gleaned from prefab
  public string cardCurrent;
  public string cardFinished;
  public string cardYourTurn;
  public string cardTheirTurn;
  public string cardYouWon;
  public string cardTheyWon;
  public string cardDeclined;
  
  public string overlayWinner;
  public string overlayLoser;
  public string overlayInvited;
  public string overlayResigned;
  public string overlayDeclined;
  
  private ServerGameInstance gameInstance;
  private bool buttonRequestActive = false;
  
  public void UpdateFromGame(ServerGameInstance game) {
    gameInstance = game;
    UpdateLabels();
  }
  
  private void UpdateLabels() {
    // A finished game still uses the current card and the Last Turn label until this player has
    // acknowledged the result, because IsCompleteAndAcknowledged is false while
    // WaitingOnMyAcknowledge is true.
    bool isComplete = gameInstance.IsCompleteAndAcknowledged;
    card.spriteName = isComplete ? cardFinished : cardCurrent;
    cardTopTab.spriteName = GetCardTabSprite();
    cardTopTab.MakePixelPerfect();
    
    playerName.text = gameInstance.OtherUser;
    playerNameTextSizer.Update();
    
    if (isComplete) {
      lastActivityLabel.text = "Completed: " + gameInstance.TimeSinceLastActivity;
    }
    else {
      lastActivityLabel.text = "Last Turn: " + gameInstance.TimeSinceLastActivity;
    }
    
    iconLeft.SetTexture(gameInstance.MyFactionSkin.icon);
    iconRight.SetTexture(gameInstance.OtherFactionSkin.icon);
    
    // The left icon is this player and the right icon is the opponent. The winning side gets
    // overlayWinner and the other side gets the loser overlay. When a game is both declined and
    // resigned, the declined overlay wins.
    if (isComplete) {
      iconLeftOverlay.enabled = true;
      iconRightOverlay.enabled = true;
      
      bool youWon = gameInstance.IsWinner;
      string loserOverlay = overlayLoser;
      if (gameInstance.WasDeclined) {
        loserOverlay = overlayDeclined;
      }
      else if (gameInstance.resigned) {
        loserOverlay = overlayResigned;
      }
      
      iconLeftOverlay.spriteName = youWon ? overlayWinner : loserOverlay;
      iconRightOverlay.spriteName = youWon ? loserOverlay : overlayWinner;
      iconLeftOverlay.MakePixelPerfect();
      iconRightOverlay.MakePixelPerfect();
    }
    else if (!gameInstance.accepted) {
      iconLeftOverlay.enabled = false;
      iconRightOverlay.enabled = false;
      
      if (!gameInstance.IsOwner) {
        iconLeftOverlay.enabled = true;
        iconLeftOverlay.spriteName = overlayInvited;
        iconLeftOverlay.MakePixelPerfect();
      }
      else {
        iconRightOverlay.enabled = true;
        iconRightOverlay.spriteName = overlayInvited;
        iconRightOverlay.MakePixelPerfect();
      }
    }
    else {
      iconLeftOverlay.enabled = false;
      iconRightOverlay.enabled = false;
    }
    
    UpdateAvatar();
  }
  
  /// <summary>
  /// A user missing from the cache clears and hides the avatar, rather than leaving a texture from
  /// an earlier game in place.
  /// </summary>
  public void UpdateAvatar() {
    ServerUserInstance userData = ServerUserCache.GetUserById(gameInstance.OtherUserId);
    if (userData != null) {
      Texture2D tex = AvatarList.GetTextureForKey(userData.avatar);
      playerAvatar.SetTexture(tex);
      playerAvatar.enabled = true;
    }
    else {
      playerAvatar.SetTexture(null);
      playerAvatar.enabled = false;
    }
  }
  
  /// <summary>
  /// A finished, acknowledged, declined game returns cardDeclined whatever the winner field says. A
  /// finished game this player has not yet acknowledged falls into the else branch, and
  /// WaitingOnMyAcknowledge makes it show cardYourTurn.
  /// </summary>
  private string GetCardTabSprite() {
    if (gameInstance.IsCompleteAndAcknowledged) {
      if (gameInstance.WasDeclined) {
        return cardDeclined;
      }
      else {
        return gameInstance.IsWinner ? cardYouWon : cardTheyWon;
      }
    }
    else {
      bool isPlayerTurn = gameInstance.IsMyTurn || gameInstance.WaitingOnMyAcknowledge;
      return isPlayerTurn ? cardYourTurn : cardTheirTurn;
    }
  }
  
  private void OnClick() {
    if (buttonRequestActive) {
      return;
    }
    
    buttonRequestActive = true;
    GameInstanceLoader.LoadGame(gameInstance, OnGameLoadComplete);  // load latest data and don't allow another request until then
  }
  
  /// <summary>
  /// The guard is cleared even when the load fails. A null result keeps the previous game and the
  /// labels already shown.
  /// </summary>
  private void OnGameLoadComplete(ServerGameInstance loadedGameInstance) {
    buttonRequestActive = false;
    
    if (loadedGameInstance != null) {
      gameInstance = loadedGameInstance;
      UpdateLabels();
    }
  }
}
