/*
 * Shows one of two sprites to mark a tab as selected or not; each tab starts showing the disabled
 * sprite.
 */
using UnityEngine;

public class UITabButton : MonoBehaviour {
  public UISprite spriteEnabled;
  public UISprite spriteDisabled;

  void Start () {
    DisableTab();
  }

  public void EnableTab() {
    spriteDisabled.enabled = false;
    spriteEnabled.enabled = true;
  }

  public void DisableTab() {
    spriteEnabled.enabled = false;
    spriteDisabled.enabled = true;
  }
}
