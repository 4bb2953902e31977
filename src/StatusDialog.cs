/*
 * Displays a status message: static Show writes the text into StatusLabel, then opens the Status
 * dialog.
 */
using UnityEngine;


public class StatusDialog: DialogBase
{
	static StatusDialog instance;
	public UILabel StatusLabel;

	public StatusDialog ()
	{
	}

	public override void Init()
	{
		instance = this;
	}

    public static void Show(string status)
    {
		// Until Init has run, instance is null, so nothing is shown.
		if(instance == null) return;
		instance.InternalShow(status);
        Dialog.Show(Dialog.DialogType.Status);
    }

	void InternalShow(string status)
    {
		StatusLabel.text = status;
    }

    public static void Close()
    {
        Dialog.Hide(Dialog.DialogType.Status);
    }
}
