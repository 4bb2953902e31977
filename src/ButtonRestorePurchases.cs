/*
 * A click only shows an OK message box saying purchasing is disabled.
 */
using UnityEngine;

public class ButtonRestorePurchases : MonoBehaviour {

  public void OnClick() {
    
    MessageBox.Create("Oops!", "Purchasing is currently disabled.", MessageBox.MessageBoxStyle.Ok, null);
  }
}
