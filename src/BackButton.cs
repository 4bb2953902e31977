/*
 * Turns an Escape key press into an OnClick message on this object, if anything handles it.
 */
using UnityEngine;

public class BackButton : MonoBehaviour {
  private void Update() {
    if (Input.GetKeyDown(KeyCode.Escape)) {
      gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }
  }
}
