using UnityEngine;

/// <summary>
/// The avatar picker: Init lays out an item for each unlocked avatar; opened and closed by dialog type.
/// </summary>
public class AvatarSelectDialog : DialogBase {
    public GameObject itemPrefab;
    public Transform itemParent;

    public override void Init() {
        foreach (AvatarDefinition avatar in AvatarList.GetUnlockedAvatars()) {
            GameObject item = Instantiate(itemPrefab) as GameObject;
            item.name = avatar.KeyName;
            item.transform.parent = itemParent;
            item.transform.localPosition = Vector3.zero;
            item.GetComponent<AvatarItem>().LayoutForAvatar(avatar);
        }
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
