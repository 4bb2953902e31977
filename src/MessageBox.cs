/*
 * Shows a modal text message through the Dialog registry with one of several button sets, resizes
 * the panel to fit the text, and reports the pressed button's index to a single caller-supplied
 * callback.
 */
using UnityEngine;

public class MessageBox : DialogBase
{
	public UISprite DialogBG;
    public UILabel Title;
    public UILabel Description;
    public GameObject ButtonsYesNo;
    public GameObject ButtonsRate;
    public GameObject ButtonsRetryCancel;
    public GameObject ButtonsOk;
    public GameObject DialogParent;
	
	public float MinDialogSize = 500.0f;
	public float MaxDialogSize = 1000.0f;
	
	public enum MessageBoxStyle
	{
		Ok,
		OkCancel,
		YesNo,
		RateGame,
		RetryCancel,
	}
	
	/// <summary>The option index each button sends: Yes, Ok and Retry send 0; No and Cancel send 1.</summary>
	public enum MBButton { Yes = 0, Ok = 0, Retry = 0, No = 1, Cancel = 1 }
	/// <summary>
	/// ClickedYes, ClickedNo and ClickedOk cast these values to the int passed to MBCallback.
	/// </summary>
	public enum MessageBoxOption { Yes = 0, Ok = 0, Retry = 0, No = 1, Cancel = 1 }
	
	public delegate void MBCallback(int optionSelected);
	private MBCallback Callback;

    private static MessageBox Instance = null;

    /// <summary>
    /// Falls back to a new bare GameObject with a MessageBox only when Init has not yet registered
    /// the panel from Dialog.Awake.
    /// </summary>
    private static MessageBox instance
    {
        get
        {
            if (Instance == null)
            {
                GameObject g = new GameObject("MessageBoxUnity");
                Instance = g.AddComponent<MessageBox>();
            }
			return Instance;
		}
		set
		{
			Instance = value;
		}
	}
	
	public override void Init()
	{
		instance = this;
	}
	
	public static void Create(string title, string body, MessageBoxStyle style = MessageBoxStyle.Ok, MBCallback callback = null)
	{
		instance.SetCallback(callback);
		// Dialog.Show runs before the layout because its recursive activation would otherwise
		// re-enable every button group under the panel after one was chosen.
		Dialog.Show(Dialog.DialogType.MessageBox);
		instance.InternalShow(title, body, style);
	}
	
	private void InternalShow(string title, string body, MessageBoxStyle style)
	{
        Title.text = title.ToUpper();
        Description.text = body;

        ButtonsYesNo.SetActiveRecursively(false);
        ButtonsRate.SetActiveRecursively(false);
        ButtonsOk.SetActiveRecursively(false);
        ButtonsRetryCancel.SetActiveRecursively(false);

		// Show the proper set of buttons
		switch(style)
		{
			case MessageBoxStyle.Ok:
                ButtonsOk.SetActiveRecursively(true);
				break;
			case MessageBoxStyle.OkCancel:
                // OkCancel reuses the Yes/No button group.
                ButtonsYesNo.SetActiveRecursively(true);
				break;
			case MessageBoxStyle.YesNo:
                ButtonsYesNo.SetActiveRecursively(true);
				break;
            case MessageBoxStyle.RateGame:
                ButtonsRate.SetActiveRecursively(true);
                break;
            case MessageBoxStyle.RetryCancel:
                ButtonsRetryCancel.SetActiveRecursively(true);
                break;
		}
		
		// Resize the dialog to fit the body of the message
		float bodyHeight = Description.relativeSize.y * Description.transform.localScale.y;
		// The panel height is the text height plus 200, kept between MinDialogSize and
		// MaxDialogSize. A 600-high body gives 800, moving DialogParent up 150 and the buttons to
		// -400; a 150-high body is clamped to 500, leaving DialogParent at 0 and the buttons at
		// -250.
		float dialogSize = Mathf.Clamp(bodyHeight + 200.0f, MinDialogSize, MaxDialogSize);
		
		Vector3 newSize = DialogBG.transform.localScale;
		newSize.y = dialogSize;
		DialogBG.transform.localScale = newSize;
		
		float buttonHeight = dialogSize * 0.5f;
		RepositionObj(DialogParent, (dialogSize - MinDialogSize) * 0.5f);
		RepositionObj(ButtonsYesNo, -buttonHeight);
        RepositionObj(ButtonsRate, -buttonHeight);
        RepositionObj(ButtonsOk, -buttonHeight);
        RepositionObj(ButtonsRetryCancel, -buttonHeight);
	}
	
	private void RepositionObj(GameObject obj, float newY)
	{
		Vector3 newPos = obj.transform.localPosition;
		newPos.y = newY;
		
		obj.transform.localPosition = newPos;
	}
	
	private void SetCallback(MBCallback callback)
	{
		Callback = callback;
	}
	
	public void MessageBoxCallback(string option)
	{
		// Button messages pass the index as text; a string that is not an integer makes int.Parse
		// throw.
		int index = int.Parse(option);
		MessageBoxCallback(index);
	}
	
	private void MessageBoxCallback(int option)
	{
		Dialog.Hide(Dialog.DialogType.MessageBox);
		
		if(Callback != null)
		{
			// Callback is cleared before it runs, so a callback that opens another message box
			// keeps its new callback instead of having it wiped afterwards; each callback fires at
			// most once.
			MBCallback tempCallback = Callback;
			Callback = null;
			
			tempCallback(option);
		}		
	}
	
	public void ClickedYes()
	{
		MessageBoxCallback((int)MessageBoxOption.Yes);
	}
	
	public void ClickedNo()
	{
		MessageBoxCallback((int)MessageBoxOption.No);
	}
	
	public void ClickedOk()
	{
		MessageBoxCallback((int)MessageBoxOption.Ok);
	}
}
