/*
 * Opens or closes one chosen dialog type when its object is clicked.
 */
using UnityEngine;

public class ShowDialogOnPress : MonoBehaviour
{
    public Dialog.DialogType Type = Dialog.DialogType.MessageBox;
    public bool Show = true;

	void OnClick()
	{
		if(Show)
            Dialog.Show(Type);
		else
            Dialog.Hide(Type);
	}
}
