// Start (stands in for the menu scene and its page prefabs): the profile and sign-in panels, and the ships, treasures, news and settings pages.
using UnityEngine;

public static partial class MenuScene
{
	// ---- profile and sign in ----

	static void BuildProfilePanels()
	{
		// The profile panel holds a heading and a ProfilePage object that is given every prefab it
		// shows, while the four sign-in and password panels below are filled in place.
		SceneBuilder.Label(profilePanel, "Heading", "PROFILE");
		GameObject pageObject = SceneBuilder.Child(profilePanel, "ProfilePage");
		ProfilePage page = pageObject.AddComponent<ProfilePage>();
		// The one object from CreateAccountPrefab goes into all three CreateAccount slots, so
		// whichever slot ProfilePage reads, the signed-out page is the same.
		GameObject createAccount = CreateAccountPrefab();
		page.CreateAccountPrefab = createAccount;
		page.CreateAccountAndroidPrefab = createAccount;
		page.CreateAccountAndroidAmazonPrefab = createAccount;
		page.StatsPagePrefab = StatsPagePrefab();

		// Email first: a known email asks for the password, a new one for a nickname.
		SceneBuilder.Label(loginEmailPanel, "Heading", "SIGN IN");
		UIInput email = TextInput(loginEmailPanel, "Email", "Email address");
		// Button<T> returns the added component, not the button, so its fields can be set here;
		// CreateAccountPrefab sets the same three fields on its SIGN IN button, so both email
		// entry points lead to the same two panels.
		ServerRequestLoginEmail next = SceneBuilder.Button<ServerRequestLoginEmail>(loginEmailPanel, "Next", "NEXT");
		next.textInputEmail = email;
		next.panelRegister = loginUsernamePanel;
		next.panelLoginPassword = loginPasswordPanel;
		// Back names the panel this one returns to: email goes back to profile, and the password
		// panel below goes back to email.
		Back(loginEmailPanel, profilePanel);

		SceneBuilder.Label(loginPasswordPanel, "Heading", "ENTER PASSWORD");
		UIInput password = TextInput(loginPasswordPanel, "Password", "Password");
		SceneBuilder.Button<ServerRequestLoginPassword>(loginPasswordPanel, "SignIn", "SIGN IN").textInputPassword = password;
		SceneBuilder.Button<ServerRequestForgotPassword>(loginPasswordPanel, "ForgotPassword", "FORGOT PASSWORD?");
		Back(loginPasswordPanel, loginEmailPanel);

		SceneBuilder.Label(loginUsernamePanel, "Heading", "CHOOSE A NICKNAME");
		SceneBuilder.Label(loginUsernamePanel, "Info", "Nicknames are 4 to 14 letters, digits, hyphens or underscores.");
		UIInput username = TextInput(loginUsernamePanel, "Nickname", "Nickname");
		SceneBuilder.Button<ServerRequestLoginUsername>(loginUsernamePanel, "CreateAccount", "CREATE ACCOUNT").textInputUsername = username;
		// Button<T> returns the MenuTransitionCancelUsername component, so .gameObject is needed
		// to add BackButton to the same button; unlike the other three panels, this one has no
		// Back call.
		GameObject cancel = SceneBuilder.Button<MenuTransitionCancelUsername>(loginUsernamePanel, "Cancel", "CANCEL").gameObject;
		cancel.AddComponent<BackButton>();

		SceneBuilder.Label(changePasswordPanel, "Heading", "CHANGE PASSWORD");
		// The button is made first, and the two TextInput results go straight into its password
		// fields, so the inputs come after it among the panel's children.
		ServerRequestChangePassword change = SceneBuilder.Button<ServerRequestChangePassword>(changePasswordPanel, "Change", "CHANGE PASSWORD");
		change.password1 = TextInput(changePasswordPanel, "Password1", "New password");
		change.password2 = TextInput(changePasswordPanel, "Password2", "Repeat new password");
		Back(changePasswordPanel, profilePanel);
	}

	/// <summary>The signed-out profile: sign in with an email.</summary>
	static GameObject CreateAccountPrefab()
	{
		return Engine.Prefab(() =>
		{
			GameObject root = new GameObject("CreateAccount");
			SceneBuilder.Label(root, "Info", "Sign in to play online with friends and keep your coins and unlocks on every device.");
			UIInput email = TextInput(root, "Email", "Email address");
			ServerRequestLoginEmail signIn = SceneBuilder.Button<ServerRequestLoginEmail>(root, "SignIn", "SIGN IN");
			signIn.textInputEmail = email;
			signIn.panelRegister = loginUsernamePanel;
			signIn.panelLoginPassword = loginPasswordPanel;
			return root;
		});
	}

	/// <summary>The signed-in profile: the account's buttons (the header shows its nickname, coins and avatar).</summary>
	static GameObject StatsPagePrefab()
	{
		return Engine.Prefab(() =>
		{
			GameObject root = new GameObject("StatsPage");
			// Both dialog buttons use ShowDialogOnPress and differ only in Type, which picks the
			// dialog.
			SceneBuilder.Button<ShowDialogOnPress>(root, "ChangeAvatar", "CHANGE AVATAR").Type = Dialog.DialogType.AvatarSelect;
			SceneBuilder.Button<ShowDialogOnPress>(root, "GetCoins", "GET COINS").Type = Dialog.DialogType.PurchaseCoins;
			SceneBuilder.Button<MenuTransitionChangePassword>(root, "ChangePassword", "CHANGE PASSWORD");
			SceneBuilder.Button<ServerRequestLogout>(root, "SignOut", "SIGN OUT");
			return root;
		});
	}

	// ---- ships ----

	static void BuildShipsPanels()
	{
		SceneBuilder.Label(shipsPanel, "Heading", "SHIPS");
		GameObject pageObject = SceneBuilder.Child(shipsPanel, "ShipsPage");
		ShipsPage page = pageObject.AddComponent<ShipsPage>();
		// Table gives a single-column, unsorted UITable on a child named Table, and ShipsPage gets
		// it along with the item prefab for one captain.
		page.table = Table(pageObject, false);
		page.itemPrefab = ShipItemPrefab();

		// The ships of one captain, reached from a captain's SHIPS button.
		GameObject skinsObject = SceneBuilder.Child(skinsPanel, "SkinSelect");
		SkinSelectList skins = skinsObject.AddComponent<SkinSelectList>();
		skins.teamLogo = TextureWidget(skinsObject, "TeamLogo");
		skins.teamHeaderLabel = SceneBuilder.Label(skinsObject, "TeamName");
		skins.skinNameLabel = SceneBuilder.Label(skinsObject, "ShipName");
		skins.iconScrollList = ScrollList(skinsObject, "Ships");
		// IconPrefab returns a GameObject, and adding ShipIconName to it puts that component on
		// every icon cloned from it.
		skins.iconPrefab = IconPrefab("SkinIcon", false);
		skins.iconPrefab.AddComponent<ShipIconName>();
		skins.shipViewParent = SceneBuilder.Child(skinsObject, "ShipView").transform;
		skins.ownedLabel = SceneBuilder.Label(skinsObject, "Owned");
		// With skinsObject as the target, the UIButtonMessage sends OnClickBuy to the object that
		// carries SkinSelectList; the coin sprite and cost label below are children of this
		// button.
		GameObject buy = SceneBuilder.Button(skinsObject, "Buy", "BUY", skinsObject, "OnClickBuy");
		SceneBuilder.Sprite(buy, "Coin", "coin");
		skins.costLabel = SceneBuilder.Label(buy, "Cost");
		skins.buyButton = buy;
		Back(skinsObject, shipsPanel);
		page.skinPanel = skins;
	}

	/// <summary>
	/// Names a ship icon of the ship list after its ship (skin_&lt;id&gt;), so that each icon has a path
	/// of its own: SkinSelectList's icons are clones of one prefab, given their ship after the clone
	/// wakes, so the name is taken when the icon is first shown.
	/// </summary>
	class ShipIconName : MonoBehaviour
	{
		/// <summary>
		/// OnEnable runs on every activation, not only the first, so an icon whose component or
		/// skin is not yet set keeps its earlier name and is named the next time it is enabled.
		/// </summary>
		void OnEnable()
		{
			FactionComponentUI icon = GetComponent<FactionComponentUI>();
			if (icon != null && icon.factionSkin.skin != null)
				gameObject.name = icon.factionSkin.skin.KeyName;
		}
	}

	/// <summary>One captain on the ships page: its powers, its price or OWNED, and its ships.</summary>
	static GameObject ShipItemPrefab()
	{
		return Engine.Prefab(() =>
		{
			GameObject root = new GameObject("ShipItem");
			ShipsPageItem item = root.AddComponent<ShipsPageItem>();
			item.icon = TextureWidget(root, "Icon");
			item.labelName = SceneBuilder.Label(root, "Name");
			GameObject active = SceneBuilder.Child(root, "ActivePower");
			item.powerupActiveIcon = TextureWidget(active, "Icon");
			item.labelPowerupActiveName = SceneBuilder.Label(active, "Name");
			item.labelPowerupActiveDesc = SceneBuilder.Label(active, "Description");
			GameObject passive = SceneBuilder.Child(root, "PassivePower");
			item.powerupPassiveIcon = TextureWidget(passive, "Icon");
			item.labelPowerupPassiveName = SceneBuilder.Label(passive, "Name");
			item.labelPowerupPassiveDesc = SceneBuilder.Label(passive, "Description");
			SceneBuilder.Button(root, "Ships", "SHIPS", root, "OnClickSkins");
			// The buy button's widgets show only while the captain is locked.
			GameObject buy = SceneBuilder.Button(root, "Buy", null, root, "OnClickBuy");
			// Because the caption is null, Button adds no Label child, so the only text on this
			// button is the Cost label; like Ships, it sends its function to root, where
			// ShipsPageItem sits.
			item.buyButtonBackground = ButtonBackground(buy);
			item.coinBase = SceneBuilder.Sprite(buy, "Coin", "coin").gameObject;
			item.labelCost = SceneBuilder.Label(buy, "Cost");
			// OWNED is a child of root, not of the buy button, so it stays apart from the button's
			// widgets.
			item.labelOwned = SceneBuilder.Label(root, "Owned", "OWNED");
			return root;
		});
	}

	// ---- treasures ----

	static void BuildTreasuresPanel()
	{
		SceneBuilder.Label(treasuresPanel, "Heading", "TREASURES");
		GameObject pageObject = SceneBuilder.Child(treasuresPanel, "TreasuresPage");
		TreasuresPage page = pageObject.AddComponent<TreasuresPage>();
		// Like the ships page, this uses an unsorted one-column table, and the info and restore
		// prefabs are kept apart from the item prefab.
		page.table = Table(pageObject, false);
		page.itemPrefab = TreasureItemPrefab();
		page.infoPrefab = Engine.Prefab(() =>
		{
			GameObject root = new GameObject("TreasuresInfo");
			SceneBuilder.Label(root, "Info", "Spend your coins on treasures, or buy more coins.");
			// Free coins: the button shows the amount, and the game reports the feature disabled.
			AddCurrencyOnPress freeCoins = SceneBuilder.Button<AddCurrencyOnPress>(root, "FreeCoins", null);
			SceneBuilder.Sprite(freeCoins.gameObject, "Coin", "coin");
			// With a null caption the button has no Label of its own, so this Amount label is the
			// one handed to AddCurrencyOnPress, together with the amount of 100 set next.
			freeCoins.label = SceneBuilder.Label(freeCoins.gameObject, "Amount");
			freeCoins.amountToAdd = 100;
			return root;
		});
		page.restorePurchasesPrefab = Engine.Prefab(() =>
		{
			GameObject root = new GameObject("RestorePurchases");
			// This is built by hand rather than with SceneBuilder.Button: the collider, button
			// sprite and label are the same pieces, but the collider sits on the prefab root
			// beside ButtonRestorePurchases, and no UIButtonMessage is added.
			root.AddComponent<BoxCollider>();
			SceneBuilder.Sprite(root, "Background", "button");
			SceneBuilder.Label(root, "Label", "RESTORE PURCHASES");
			root.AddComponent<ButtonRestorePurchases>();
			return root;
		});
	}

	static GameObject TreasureItemPrefab()
	{
		return Engine.Prefab(() =>
		{
			GameObject root = new GameObject("TreasureItem");
			TreasuresPageItem item = root.AddComponent<TreasuresPageItem>();
			item.icon = TextureWidget(root, "Icon");
			item.labelName = SceneBuilder.Label(root, "Name");
			item.labelDesc = SceneBuilder.Label(root, "Description");
			// The coin sprite and Highlight label sit on root beside the buy button, whose only
			// text is Cost; OnClickBuy goes to root, where TreasuresPageItem is.
			item.coinSprite = SceneBuilder.Sprite(root, "Coin", "coin");
			item.labelHighlight = SceneBuilder.Label(root, "Highlight");
			GameObject buy = SceneBuilder.Button(root, "Buy", null, root, "OnClickBuy");
			item.labelCost = SceneBuilder.Label(buy, "Cost");
			return root;
		});
	}

	// ---- news ----

	static void BuildNewsPanel()
	{
		SceneBuilder.Label(newsPanel, "Heading", "NEWS");
		GameObject pageObject = SceneBuilder.Child(newsPanel, "NewsPage");
		NewsPage page = pageObject.AddComponent<NewsPage>();
		// This is the only table in this file built with sorted set to true.
		page.table = Table(pageObject, true);
		// Unused items wait here with their widgets off.
		page.inactiveParent = SceneBuilder.Child(pageObject, "Unused").transform;
		page.itemPrefab = Engine.Prefab(() =>
		{
			GameObject root = new GameObject("NewsItem");
			NewsMessage message = root.AddComponent<NewsMessage>();
			message.background = SceneBuilder.Sprite(root, "Background", "news_background");
			message.background.transform.localScale = new Vector3(800f, 350f, 1f);
			message.titleParent = SceneBuilder.Child(root, "TitleBar");
			// The title label is a child of TitleBar, and the bar itself is kept in titleParent,
			// apart from the label.
			message.title = SceneBuilder.Label(message.titleParent, "Title");
			message.description = SceneBuilder.Label(root, "Description");
			message.timeStamp = SceneBuilder.Label(root, "TimeStamp");
			return root;
		});
	}

	// ---- settings ----

	static void BuildSettingsPanel()
	{
		SceneBuilder.Label(settingsPanel, "Heading", "SETTINGS");
		GameObject pageObject = SceneBuilder.Child(settingsPanel, "SettingsPage");
		SettingsPage page = pageObject.AddComponent<SettingsPage>();
		page.table = Table(pageObject, false);
		page.settingsPrefab = SettingPrefab();
		// About is added to pageObject as a sibling of the Table child, so it is not one of the
		// table's rows.
		SceneBuilder.Button<ShowDialogOnPress>(pageObject, "About", "ABOUT").Type = Dialog.DialogType.About;
	}

	/// <summary>One setting: a title and a pair of checkboxes, On (or High) and Off (or Low).</summary>
	static GameObject SettingPrefab()
	{
		return Engine.Prefab(() =>
		{
			GameObject root = new GameObject("Setting");
			SettingsToggle toggle = root.AddComponent<SettingsToggle>();
			toggle.labelTitle = SceneBuilder.Label(root, "Title");
			// Only On reports to the toggle: checking Off unchecks On, which reports false.
			toggle.checkboxOn = Checkbox(root, "On", "On", out toggle.labelOn);
			toggle.checkboxOn.eventReceiver = root;
			toggle.checkboxOn.functionName = "OnActivate";
			toggle.checkboxOff = Checkbox(root, "Off", "Off", out toggle.labelOff);
			// Off is given an empty function name and is set to start unchecked, while On's
			// starting state is left as UICheckbox has it.
			toggle.checkboxOff.functionName = string.Empty;
			toggle.checkboxOff.startsChecked = false;
			return root;
		});
	}

	/// <summary>
	/// Makes one checkbox under root: a tappable child with background and check sprites, with its
	/// caption label handed back through the out parameter.
	/// </summary>
	static UICheckbox Checkbox(GameObject root, string name, string caption, out UILabel label)
	{
		GameObject go = SceneBuilder.Child(root, name);
		go.AddComponent<BoxCollider>();
		SceneBuilder.Sprite(go, "Background", "checkbox");
		UICheckbox checkbox = go.AddComponent<UICheckbox>();
		checkbox.checkSprite = SceneBuilder.Sprite(go, "Check", "checkmark");
		// The group root is the setting's root, not the checkbox's own object, so On and Off of
		// one setting share a group, while the checkboxes of other settings, under their own
		// roots, stay apart.
		checkbox.radioButtonRoot = root.transform;
		label = SceneBuilder.Label(go, "Label", caption);
		return checkbox;
	}

	/// <summary>A one-column table under a page.</summary>
	static UITable Table(GameObject pageObject, bool sorted)
	{
		UITable table = SceneBuilder.Child<UITable>(pageObject, "Table");
		table.columns = 1;
		table.sorted = sorted;
		return table;
	}
}
