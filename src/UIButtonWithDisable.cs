/*
 * Disables a button by tinting its sprite and turning off its collider. Re-enabling restores the
 * color captured in Awake.
 */
using UnityEngine;

public class UIButtonWithDisable : MonoBehaviour {
  public UISprite sprite;
  public Color disabledColor = Color.gray;
  private Color defaultColor;
  
  private void Awake() {
    defaultColor = sprite.color;
  }
  
  public void SetEnabled(bool enabled) {
    sprite.color = enabled ? defaultColor : disabledColor;
    collider.enabled = enabled;
  }
}
