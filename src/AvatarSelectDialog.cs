using UnityEngine;

/// <summary>
/// Dialog shell that needs no setup; opened and closed by dialog type.
/// </summary>
public class AvatarSelectDialog : DialogBase {

    public override void Init() {
    }
  
  /// <summary>
  /// The status argument is not used.
  /// </summary>
  public static void Show(string status){
    Dialog.Show(Dialog.DialogType.AvatarSelect);
  }
  
  public static void Close() {
    Dialog.Hide(Dialog.DialogType.AvatarSelect);
  }





}
