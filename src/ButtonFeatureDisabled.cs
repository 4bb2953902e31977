/*
 * A click shows an OK-only message box saying the feature is disabled.
 */
using UnityEngine;

public class ButtonFeatureDisabled : MonoBehaviour {
  public void OnClick() {
    MessageBox.Create("Disabled!", "This feature is currently disabled.", MessageBox.MessageBoxStyle.Ok, null);
  }
}
