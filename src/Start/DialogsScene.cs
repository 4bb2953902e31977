// Start: stands in for the Dialogs scene (Dialog with its camera and overlay, and the status, message, coin purchase, avatar and about dialogs).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dialogs level: the Dialog owner on the root, its camera, the shared overlay, and each dialog
/// panel under the camera, wired as Dialog and each DialogBase read their fields. Dialog's Awake
/// runs Init on every panel, then hides them all and turns the camera off.
/// </summary>
public static class DialogsScene
{
	/// <summary>At this distance one local unit is one screen pixel for the camera's 60 degree view of 768 rows.</summary>
	const float UIDistance = 665f;
	/// <summary>Far from the game's water, so the dialogs' colliders never meet its boats.</summary>
	static readonly Vector3 Location = new Vector3(0f, 20000f, 0f);
	const int UILayer = 5;
	const float ButtonWidth = 220f;
	const float ButtonHeight = 70f;

	public static void Build()
	{
		GameObject root = new GameObject("Dialogs");
		root.transform.position = Location;
		Dialog dialog = root.AddComponent<Dialog>();

		GameObject cameraObject = SceneBuilder.Child(root, "DialogCamera");
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.depth = 10f;
		dialog.dialogCamera = camera;
		dialog.backgroundOverlay = Overlay(cameraObject);

		dialog.dialogStatus = StatusPanel(cameraObject);
		dialog.dialogMessageBox = MessageBoxPanel(cameraObject);
		dialog.dialogPurchaseCoins = PurchasePanel(cameraObject);
		dialog.dialogAvatarSelect = AvatarPanel(cameraObject);
		dialog.dialogAbout = AboutPanel(cameraObject);

		Utility.SetLayerRecursively(root, UILayer);
		WireMenu(root);
	}

	/// <summary>
	/// MainMenu.PreLoadChildren also prepares the PreloadMonoBehaviours under its StatusDialogParent,
	/// the parent of the dialogs. The menu level is built first (the boot loads it before this one) and
	/// reads the field only in its preload, after both levels have loaded; a menu that set it keeps it.
	/// </summary>
	static void WireMenu(GameObject root)
	{
		MainMenu menu = Object.FindObjectOfType<MainMenu>();
		if (menu != null && menu.StatusDialogParent == null)
			menu.StatusDialogParent = root;
	}

	/// <summary>The dark backdrop behind open dialogs; its collider takes the touches meant for what lies under it.</summary>
	static GameObject Overlay(GameObject cameraObject)
	{
		UISprite overlay = SceneBuilder.Sprite(cameraObject, "Overlay", "dialog_overlay");
		overlay.color = new Color(0f, 0f, 0f, 0.6f);
		overlay.transform.localPosition = new Vector3(0f, 0f, UIDistance + 10f);
		overlay.transform.localScale = new Vector3(2048f, 1536f, 1f);
		overlay.gameObject.AddComponent<BoxCollider>();
		return overlay.gameObject;
	}

	static StatusDialog StatusPanel(GameObject cameraObject)
	{
		GameObject panel = Panel(cameraObject, "StatusDialog", 440f, 240f);
		StatusDialog status = panel.AddComponent<StatusDialog>();
		Place(SceneBuilder.Sprite(panel, "Spinner", "loading_spinner"), 0f, 50f, 64f);
		status.StatusLabel = Text(panel, "Status", "Loading...", 0f, -30f, 34f);
		return status;
	}

	/// <summary>
	/// Title and description under DialogParent, which InternalShow moves up as the body grows; the
	/// four button groups, one shown a style, each button sending its function to the MessageBox.
	/// </summary>
	static MessageBox MessageBoxPanel(GameObject cameraObject)
	{
		GameObject panel = Panel(cameraObject, "MessageBox", 0f, 0f);
		MessageBox box = panel.AddComponent<MessageBox>();
		box.DialogBG = Place(SceneBuilder.Sprite(panel, "DialogBG", "dialog_background"), 0f, 0f, 1f);
		box.DialogBG.transform.localScale = new Vector3(720f, box.MinDialogSize, 1f);

		box.DialogParent = SceneBuilder.Child(panel, "DialogParent");
		box.Title = Text(box.DialogParent, "Title", "", 0f, 190f, 44f);
		box.Description = Text(box.DialogParent, "Description", "", 0f, 130f, 30f);
		box.Description.pivot = UIWidget.Pivot.Top;
		box.Description.lineWidth = 620;

		box.ButtonsYesNo = ButtonGroup(panel, "ButtonsYesNo", box.gameObject, "Yes", "YES", "ClickedYes", "No", "NO", "ClickedNo");
		// RateAppHelper opens the store on option 0 and counts any answer as rated.
		box.ButtonsRate = ButtonGroup(panel, "ButtonsRate", box.gameObject, "Rate", "RATE IT!", "ClickedYes", "NoThanks", "NO THANKS", "ClickedNo");
		box.ButtonsRetryCancel = ButtonGroup(panel, "ButtonsRetryCancel", box.gameObject, "Retry", "RETRY", "ClickedYes", "Cancel", "CANCEL", "ClickedNo");
		box.ButtonsOk = ButtonGroup(panel, "ButtonsOk", box.gameObject, "Ok", "OK", "ClickedOk", null, null, null);
		return box;
	}

	static GameObject ButtonGroup(GameObject panel, string name, GameObject target, string first, string firstCaption, string firstFunction, string second, string secondCaption, string secondFunction)
	{
		GameObject group = SceneBuilder.Child(panel, name);
		if (second == null)
		{
			Button(group, first, firstCaption, target, firstFunction, 0f, 0f);
			return group;
		}
		Button(group, first, firstCaption, target, firstFunction, -150f, 0f);
		Button(group, second, secondCaption, target, secondFunction, 150f, 0f);
		return group;
	}

	/// <summary>
	/// One CoinPurchaseItem for each coin pack among the treasures, each reading its texts from its
	/// treasure on Start and buying it with its Buy button.
	/// </summary>
	static PurchaseDialog PurchasePanel(GameObject cameraObject)
	{
		GameObject panel = Panel(cameraObject, "PurchaseDialog", 820f, 640f);
		PurchaseDialog purchase = panel.AddComponent<PurchaseDialog>();
		Text(panel, "Title", "GET MORE COINS", 0f, 270f, 44f);

		GameObject items = SceneBuilder.Child(panel, "Items");
		List<TreasureDefinition> packs = TreasuresList.Treasures.FindAll(t => !t.hidden && t.numCoins > 0);
		packs.Sort((a, b) => a.numCoins.CompareTo(b.numCoins));
		float y = 170f;
		foreach (TreasureDefinition treasure in packs)
		{
			GameObject go = SceneBuilder.Child(items, ShortName(treasure.productIdentifier));
			go.transform.localPosition = new Vector3(0f, y, 0f);
			y -= 110f;
			CoinPurchaseItem item = go.AddComponent<CoinPurchaseItem>();
			item.treasure = treasure;
			item.icon = Place(SceneBuilder.Child<UITextureInstanced>(go, "Icon"), -320f, 0f, 90f);
			item.labelName = Text(go, "Name", "", -120f, 20f, 32f);
			item.labelDesc = Text(go, "Description", "", -120f, -20f, 24f);
			item.labelHighlight = Text(go, "Highlight", "", 100f, 20f, 24f);
			GameObject buy = Button(go, "Buy", null, go, "OnClickBuy", 270f, 0f);
			item.labelCost = Text(buy, "Cost", "", 0f, 0f, 28f);
		}

		CloseButton(panel, Dialog.DialogType.PurchaseCoins, -270f);
		return purchase;
	}

	/// <summary>The last part of a store identifier ("com.example.coins_small" gives "coins_small").</summary>
	static string ShortName(string identifier)
	{
		int dot = identifier.LastIndexOf('.');
		return dot < 0 ? identifier : identifier.Substring(dot + 1);
	}

	/// <summary>
	/// The item prefab and the grid that the dialog's Init fills with an AvatarItem for each unlocked
	/// avatar; a click selects an owned one, or offers a locked one for coins.
	/// </summary>
	static AvatarSelectDialog AvatarPanel(GameObject cameraObject)
	{
		GameObject panel = Panel(cameraObject, "AvatarSelectDialog", 820f, 640f);
		AvatarSelectDialog avatars = panel.AddComponent<AvatarSelectDialog>();
		Text(panel, "Title", "CHOOSE YOUR AVATAR", 0f, 270f, 44f);

		UITable grid = SceneBuilder.Child<UITable>(panel, "Avatars");
		grid.transform.localPosition = new Vector3(-375f, 245f, 0f);
		grid.columns = 5;
		avatars.itemParent = grid.transform;
		avatars.itemPrefab = Engine.Prefab(AvatarItemPrefab);

		CloseButton(panel, Dialog.DialogType.AvatarSelect, -270f);
		return avatars;
	}

	/// <summary>An avatar button: its icon, the highlight of the selected one, and the cost group shown while locked.</summary>
	static GameObject AvatarItemPrefab()
	{
		GameObject root = new GameObject("AvatarItem");
		root.AddComponent<BoxCollider>().size = new Vector3(130f, 130f, 1f);
		AvatarItem item = root.AddComponent<AvatarItem>();
		item.icon = Place(SceneBuilder.Child<UITextureInstanced>(root, "Icon"), 0f, 0f, 120f);
		item.highlight = Place(SceneBuilder.Sprite(root, "Highlight", "avatar_highlight"), 0f, 0f, 136f);
		GameObject cost = SceneBuilder.Child(root, "Cost");
		cost.transform.localPosition = new Vector3(0f, -50f, 0f);
		Place(SceneBuilder.Sprite(cost, "Coin", "coin"), -30f, 0f, 24f);
		item.labelCost = Text(cost, "Label", "", 10f, 0f, 24f);
		return root;
	}

	static AboutDialog AboutPanel(GameObject cameraObject)
	{
		GameObject panel = Panel(cameraObject, "AboutDialog", 820f, 640f);
		AboutDialog about = panel.AddComponent<AboutDialog>();
		Text(panel, "Title", "ABOUT", 0f, 270f, 44f);
		about.buildLabel = Text(panel, "Build", "", 0f, 140f, 26f);
		Button(panel, "Support", "SUPPORT", panel, "OnClickSupport", 0f, 60f);
		Button(panel, "TwitterTellano", "@tellano", panel, "OnClickTwitterTellano", 0f, -20f);
		Button(panel, "TwitterVelbeno", "@TwoDollarVelbeno", panel, "OnClickTwitterVelbeno", 0f, -100f);
		Button(panel, "TwitterVELRANEX", "@CalveVan", panel, "OnClickTwitterVELRANEX", 0f, -180f);
		CloseButton(panel, Dialog.DialogType.About, -270f);
		return about;
	}

	/// <summary>A dialog panel in front of the camera, with its background when a size is given.</summary>
	static GameObject Panel(GameObject cameraObject, string name, float width, float height)
	{
		GameObject panel = SceneBuilder.Child(cameraObject, name);
		panel.transform.localPosition = new Vector3(0f, 0f, UIDistance);
		panel.AddComponent<UIPanel>();
		if (width > 0f)
			SceneBuilder.Sprite(panel, "Background", "dialog_background").transform.localScale = new Vector3(width, height, 1f);
		return panel;
	}

	static void CloseButton(GameObject panel, Dialog.DialogType type, float y)
	{
		GameObject close = Button(panel, "Close", "CLOSE", null, null, 0f, y);
		ShowDialogOnPress hide = close.AddComponent<ShowDialogOnPress>();
		hide.Type = type;
		hide.Show = false;
	}

	/// <summary>A button of the usual size; its caption (if any) at the usual text size.</summary>
	static GameObject Button(GameObject parent, string name, string caption, GameObject target, string functionName, float x, float y)
	{
		GameObject button = SceneBuilder.Button(parent, name, caption, target, functionName);
		button.transform.localPosition = new Vector3(x, y, 0f);
		button.GetComponent<BoxCollider>().size = new Vector3(ButtonWidth, ButtonHeight, 1f);
		button.transform.Find("Background").localScale = new Vector3(ButtonWidth, ButtonHeight, 1f);
		Transform label = button.transform.Find("Label");
		if (label != null)
			label.localScale = new Vector3(30f, 30f, 1f);
		return button;
	}

	/// <summary>A label whose scale is its text size, as NGUI's are.</summary>
	static UILabel Text(GameObject parent, string name, string text, float x, float y, float size)
	{
		return Place(SceneBuilder.Label(parent, name, text), x, y, size);
	}

	static T Place<T>(T widget, float x, float y, float size) where T : Component
	{
		widget.transform.localPosition = new Vector3(x, y, 0f);
		widget.transform.localScale = new Vector3(size, size, 1f);
		return widget;
	}
}
