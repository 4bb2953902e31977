// Start (stands in for the menu scene): MainMenu under its camera, the header, the tabs, the games list, the new game panels and the match setup pages.
using UnityEngine;

/// <summary>
/// The menu level. The camera object MMCamera holds everything, so hiding it hides the menu;
/// MainMenu sits under it (PreLoadChildren searches its parent) and every panel the code moves to
/// is a child of MainMenu's object, which Init deactivates. Each panel root carries a UIPanel and
/// the TweenColor that MainMenu's UIButtonTweens play on it.
/// The pages of the tabs (profile, sign in, ships, treasures, news, settings) are built in
/// MenuScenePages.cs.
/// </summary>
public static partial class MenuScene
{
	// The panels, made first so that buttons, tabs and prefabs can point at them.
	static GameObject gamesPanel;
	static GameObject newGamePanel;
	static GameObject onlineGamePanel;
	static GameObject factionSelectPanel;
	static GameObject powerupSelectPanel;
	static GameObject profilePanel;
	static GameObject loginEmailPanel;
	static GameObject loginPasswordPanel;
	static GameObject loginUsernamePanel;
	static GameObject changePasswordPanel;
	static GameObject shipsPanel;
	static GameObject skinsPanel;
	static GameObject treasuresPanel;
	static GameObject newsPanel;
	static GameObject settingsPanel;

	public static void Build()
	{
		GameObject camera = new GameObject("MMCamera");
		camera.AddComponent<Camera>();
		GameObject menuObject = SceneBuilder.Child(camera, "MainMenu");
		MainMenu menu = menuObject.AddComponent<MainMenu>();
		menu.MMCamera = camera;
		// Holds no preloaded pages here; PreLoadChildren searches it as well.
		menu.StatusDialogParent = SceneBuilder.Child(camera, "StatusDialogParent");

		AudioSource music = SceneBuilder.Child<AudioSource>(menuObject, "Music");
		music.loop = true;
		music.playOnAwake = false;
		menu.MusicSource = music;
		menu.Music = SceneBuilder.Clip("menu_music", 120f);
		menu.purchaseSound = SceneBuilder.Clip("purchase", 0.5f);

		// The title fades in (forward) and out (reverse) as MainMenu's TweenTitle plays it.
		UISprite title = SceneBuilder.Sprite(menuObject, "Title", "title_logo");
		title.alpha = 0f;
		Fade(title.gameObject, 0.1f);
		menu.TitleImage = title.gameObject;
		menu.LoadingIcon = SceneBuilder.Sprite(menuObject, "LoadingIcon", "loading_icon").gameObject;

		gamesPanel = Panel(menuObject, "GamesPanel", false);
		newGamePanel = Panel(menuObject, "NewGamePanel", false);
		onlineGamePanel = Panel(menuObject, "NewOnlineGamePanel", false);
		factionSelectPanel = Panel(menuObject, "FactionSelectPanel", true);
		powerupSelectPanel = Panel(menuObject, "PowerupSelectPanel", true);
		profilePanel = Panel(menuObject, "ProfilePanel", false);
		loginEmailPanel = Panel(menuObject, "LoginEmailPanel", false);
		loginPasswordPanel = Panel(menuObject, "LoginPasswordPanel", false);
		loginUsernamePanel = Panel(menuObject, "LoginUsernamePanel", false);
		changePasswordPanel = Panel(menuObject, "ChangePasswordPanel", false);
		shipsPanel = Panel(menuObject, "ShipsPanel", true);
		skinsPanel = Panel(menuObject, "SkinsPanel", true);
		treasuresPanel = Panel(menuObject, "TreasuresPanel", true);
		newsPanel = Panel(menuObject, "NewsPanel", true);
		settingsPanel = Panel(menuObject, "SettingsPanel", true);

		menu.DefaultPanel = gamesPanel;
		menu.NewGamePanel = newGamePanel;
		menu.ProfilePanel = profilePanel;
		menu.LoginEmailPanel = loginEmailPanel;
		menu.LoginUsernamePanel = loginUsernamePanel;
		menu.ChangePasswordPanel = changePasswordPanel;

		BuildGamesPanel();
		BuildNewGamePanels();
		menu.FactionSelectPanel = BuildMatchSetup();
		BuildProfilePanels();
		BuildShipsPanels();
		BuildTreasuresPanel();
		BuildNewsPanel();
		BuildSettingsPanel();

		// Shown on every panel: Init activates them, and deactivates every other child.
		menu.initiallyEnabledObjects.Add(BuildHeader(menuObject));
		menu.initiallyEnabledObjects.Add(BuildTabs(menuObject));
	}

	// ---- header and tabs ----

	/// <summary>The nickname, coins and avatar of the player, kept up to date by the menu's one ProfileDisplay.</summary>
	static GameObject BuildHeader(GameObject menuObject)
	{
		GameObject header = SceneBuilder.Child(menuObject, "Header");
		ProfileDisplay display = header.AddComponent<ProfileDisplay>();
		display.avatarIcon = TextureWidget(header, "Avatar");
		display.labelPlayerName = SceneBuilder.Label(header, "PlayerName");
		SceneBuilder.Sprite(header, "Coin", "coin");
		display.labelCurrency = SceneBuilder.Label(header, "Coins");
		SceneBuilder.Button<ShowDialogOnPress>(header, "GetCoins", "+").Type = Dialog.DialogType.PurchaseCoins;
		return header;
	}

	static GameObject BuildTabs(GameObject menuObject)
	{
		GameObject tabs = SceneBuilder.Child(menuObject, "Tabs");
		Tab(tabs, "Games", "GAMES", gamesPanel);
		Tab(tabs, "Profile", "PROFILE", profilePanel);
		Tab(tabs, "Ships", "SHIPS", shipsPanel);
		Tab(tabs, "Treasures", "TREASURES", treasuresPanel);
		GameObject news = Tab(tabs, "News", "NEWS", newsPanel);
		UISprite unread = SceneBuilder.Sprite(news, "Unread", "news_unread");
		unread.gameObject.AddComponent<NewsUnreadIndicator>().sprite = unread;
		Tab(tabs, "Settings", "SETTINGS", settingsPanel);
		return tabs;
	}

	/// <summary>A tab: a click moves to its panel; MainMenuTab highlights it while its panel shows.</summary>
	static GameObject Tab(GameObject tabs, string name, string caption, GameObject panel)
	{
		MenuTransition transition = SceneBuilder.Button<MenuTransition>(tabs, name, caption);
		transition.NextPanel = panel;
		GameObject go = transition.gameObject;
		MainMenuTab tab = go.AddComponent<MainMenuTab>();
		tab.panel = panel;

		UISprite icon = SceneBuilder.Sprite(go, "Icon", "tab_" + name.ToLowerInvariant());
		icon.color = Color.grey;
		TweenColor iconTween = icon.gameObject.AddComponent<TweenColor>();
		iconTween.from = Color.grey;
		iconTween.to = Color.white;
		iconTween.duration = 0.1f;
		iconTween.enabled = false;
		tab.iconTween = iconTween;

		UISprite highlight = SceneBuilder.Sprite(go, "Highlight", "tab_highlight");
		highlight.alpha = 0f;
		highlight.enabled = false;
		tab.highlight = highlight;
		tab.highlightTween = Fade(highlight.gameObject, 0.1f);
		return go;
	}

	// ---- games list ----

	static void BuildGamesPanel()
	{
		SceneBuilder.Label(gamesPanel, "Heading", "YOUR GAMES");
		SceneBuilder.Button<MenuTransition>(gamesPanel, "NewGame", "NEW GAME").NextPanel = newGamePanel;

		GameObject scroll = SceneBuilder.Child(gamesPanel, "Scroll");
		UIPanel scrollPanel = scroll.AddComponent<UIPanel>();
		scrollPanel.clipRange = new Vector4(0f, 0f, 900f, 520f);
		UIDraggablePanel dragPanel = scroll.AddComponent<UIDraggablePanel>();

		// The table sorts the children by name: the headings and texts ("1?_", "3_") between the
		// active ("2_") and finished ("4_") game buttons.
		GameObject listObject = SceneBuilder.Child(scroll, "GamesList");
		UITable table = listObject.AddComponent<UITable>();
		table.columns = 1;
		table.sorted = true;
		OnlineGamesList list = listObject.AddComponent<OnlineGamesList>();
		list.table = table;
		list.dragPanel = dragPanel;
		list.labelCurrentGames = SceneBuilder.Label(listObject, "1a_CurrentGames", "CURRENT GAMES").gameObject;
		list.labelEmptyGames = SceneBuilder.Label(listObject, "1b_EmptyGames");
		list.labelConnectionError = SceneBuilder.Label(listObject, "1c_ConnectionError", "Could not connect to the game server.\n\nCheck your connection and try again.");
		list.labelFinishedGames = SceneBuilder.Label(listObject, "3_FinishedGames", "FINISHED GAMES").gameObject;
		list.activeGamePrefab = GameButtonPrefab("ActiveGame");
		list.completedGamePrefab = GameButtonPrefab("FinishedGame");
	}

	/// <summary>The card of one online game in the list; a click loads the game.</summary>
	static GameObject GameButtonPrefab(string name)
	{
		return Engine.Prefab(() =>
		{
			GameObject root = new GameObject(name);
			root.AddComponent<BoxCollider>();
			ButtonOnlineGame button = root.AddComponent<ButtonOnlineGame>();
			button.card = SceneBuilder.Sprite(root, "Card", "card_current");
			button.cardTopTab = SceneBuilder.Sprite(root, "CardTab", "card_tab_your_turn");
			button.playerName = SceneBuilder.Label(root, "PlayerName");
			ScaleTextMaxWidth sizer = button.playerName.gameObject.AddComponent<ScaleTextMaxWidth>();
			sizer.label = button.playerName;
			sizer.maxWidth = 300f;
			button.playerNameTextSizer = sizer;
			button.lastActivityLabel = SceneBuilder.Label(root, "LastActivity");
			button.playerAvatar = TextureWidget(root, "Avatar");
			button.iconLeft = TextureWidget(root, "IconLeft");
			button.iconRight = TextureWidget(root, "IconRight");
			button.iconLeftOverlay = SceneBuilder.Sprite(root, "OverlayLeft");
			button.iconRightOverlay = SceneBuilder.Sprite(root, "OverlayRight");
			button.iconLeftOverlay.enabled = false;
			button.iconRightOverlay.enabled = false;

			button.cardCurrent = "card_current";
			button.cardFinished = "card_finished";
			button.cardYourTurn = "card_tab_your_turn";
			button.cardTheirTurn = "card_tab_their_turn";
			button.cardYouWon = "card_tab_you_won";
			button.cardTheyWon = "card_tab_they_won";
			button.cardDeclined = "card_tab_declined";
			button.overlayWinner = "overlay_winner";
			button.overlayLoser = "overlay_loser";
			button.overlayInvited = "overlay_invited";
			button.overlayResigned = "overlay_resigned";
			button.overlayDeclined = "overlay_declined";
			return root;
		});
	}

	// ---- new game ----

	static void BuildNewGamePanels()
	{
		SceneBuilder.Label(newGamePanel, "Heading", "NEW GAME");
		SceneBuilder.Button<LoadGameOnPress>(newGamePanel, "SinglePlayer", "VS COMPUTER").Type = Game.GameType.SinglePlayer;
		SceneBuilder.Button<LoadGameOnPress>(newGamePanel, "TwoPlayer", "PASS AND PLAY").Type = Game.GameType.TwoPlayer;
		MenuTransitionNewGameOnline online = SceneBuilder.Button<MenuTransitionNewGameOnline>(newGamePanel, "Online", "ONLINE");
		online.NextPanel = onlineGamePanel;
		online.RequireLoggedIn = true;
		SceneBuilder.Button<LoadGameOnPress>(newGamePanel, "Tutorial", "TUTORIAL").Type = Game.GameType.Tutorial;
		Back(newGamePanel, gamesPanel);

		SceneBuilder.Label(onlineGamePanel, "Heading", "NEW ONLINE GAME");
		SceneBuilder.Button<ServerRequestCreateGameRandom>(onlineGamePanel, "Random", "RANDOM OPPONENT");
		SceneBuilder.Label(onlineGamePanel, "InviteText", "Or invite a friend by nickname or email:");
		UIInput username = TextInput(onlineGamePanel, "Username", "Nickname or email");
		SceneBuilder.Button<ServerRequestCreateGameUsername>(onlineGamePanel, "Invite", "INVITE").textInputUsername = username;
		Back(onlineGamePanel, newGamePanel);
	}

	// ---- match setup: captain and ship, then the power ----

	static FactionSelectPage BuildMatchSetup()
	{
		GameObject pageObject = SceneBuilder.Child(factionSelectPanel, "FactionSelect");
		FactionSelectPage page = pageObject.AddComponent<FactionSelectPage>();
		SceneBuilder.Label(pageObject, "Heading", "CHOOSE YOUR CAPTAIN AND SHIP");
		page.playerName = SceneBuilder.Label(pageObject, "PlayerName");

		GameObject captainsTab = SceneBuilder.Button(pageObject, "CaptainsTab", "CAPTAINS", pageObject, "OnClickCaptainsTab");
		GameObject shipsTab = SceneBuilder.Button(pageObject, "ShipsTab", "SHIPS", pageObject, "OnClickShipsTab");

		GameObject listsObject = SceneBuilder.Child(pageObject, "Lists");
		FactionSelectList lists = listsObject.AddComponent<FactionSelectList>();
		lists.factionScrollList = ScrollList(listsObject, "Captains");
		lists.skinScrollList = ScrollList(listsObject, "Ships");
		lists.iconPrefab = IconPrefab("FactionIcon", false);
		lists.factionTabButton = TabButton(captainsTab);
		lists.skinTabButton = TabButton(shipsTab);
		lists.selectionLabel = SceneBuilder.Label(listsObject, "SelectionName");
		page.factionSelectList = lists;

		// The powers of the selected captain and, when it is locked, its price.
		ShipSelectPage shipPage = pageObject.AddComponent<ShipSelectPage>();
		shipPage.factionSelectPage = page;
		shipPage.factionSelectList = lists;
		GameObject powers = SceneBuilder.Child(pageObject, "Powers");
		shipPage.iconPowerupActive = TextureWidget(powers, "ActiveIcon");
		shipPage.labelPowerupActive = SceneBuilder.Label(powers, "Active");
		shipPage.iconPowerupPassive = TextureWidget(powers, "PassiveIcon");
		shipPage.labelPowerupPassive = SceneBuilder.Label(powers, "Passive");
		shipPage.randomPowerupIcon = SceneBuilder.Texture("icon_random_power");
		GameObject buy = SceneBuilder.Child(pageObject, "BuyPanel");
		shipPage.buyPanel = buy.AddComponent<UIPanel>();
		shipPage.labelBuyTitle = SceneBuilder.Label(buy, "BuyTitle", "UNLOCK CAPTAIN");
		shipPage.spriteCoin = SceneBuilder.Sprite(buy, "Coin", "coin");
		shipPage.labelCost = SceneBuilder.Label(buy, "Cost");
		shipPage.buyButton = SceneBuilder.Button(buy, "Buy", "BUY", pageObject, "OnClickBuy");

		GameObject confirm = SceneBuilder.Button(pageObject, "Confirm", "NEXT", pageObject, "OnClickConfirm");
		UIButtonWithDisable confirmDisable = confirm.AddComponent<UIButtonWithDisable>();
		confirmDisable.sprite = ButtonBackground(confirm);
		page.confirmButton = confirmDisable;
		GameObject cancel = SceneBuilder.Button(pageObject, "Cancel", "BACK", pageObject, "OnClickCancel");
		cancel.AddComponent<BackButton>();

		// The power page.
		GameObject powerObject = SceneBuilder.Child(powerupSelectPanel, "PowerupSelect");
		PowerupSelectPage powerPage = powerObject.AddComponent<PowerupSelectPage>();
		powerPage.mainPanel = powerupSelectPanel;
		powerPage.factionSelectPage = page;
		SceneBuilder.Label(powerObject, "Heading", "CHOOSE A POWER");
		powerPage.playerName = SceneBuilder.Label(powerObject, "PlayerName");
		SingleSelectScrollList powerScroll = ScrollList(powerObject, "Powers");
		ConsumableSelectList consumables = powerScroll.gameObject.AddComponent<ConsumableSelectList>();
		consumables.scrollList = powerScroll;
		consumables.itemPrefab = IconPrefab("PowerIcon", true);
		consumables.noPowerIcon = SceneBuilder.Texture("icon_no_power");
		consumables.nameLabel = SceneBuilder.Label(powerObject, "PowerName");
		consumables.descriptionLabel = SceneBuilder.Label(powerObject, "PowerDescription");
		powerPage.consumableList = consumables;
		SceneBuilder.Button(powerObject, "Confirm", "PLAY", powerObject, "OnClickConfirm");
		GameObject powerCancel = SceneBuilder.Button(powerObject, "Cancel", "BACK", powerObject, "OnClickCancel");
		powerCancel.AddComponent<BackButton>();

		page.powerupSelectPage = powerPage;
		return page;
	}

	/// <summary>A row of items under its own object, with a marker on the selected one.</summary>
	static SingleSelectScrollList ScrollList(GameObject parent, string name)
	{
		GameObject go = SceneBuilder.Child(parent, name);
		SingleSelectScrollList list = go.AddComponent<SingleSelectScrollList>();
		list.listParent = go;
		list.selectionMarker = SceneBuilder.Sprite(go, "Marker", "selection_marker").gameObject;
		return list;
	}

	/// <summary>An icon item of a scroll list: a texture at its root, and a cost label when asked.</summary>
	static GameObject IconPrefab(string name, bool withCost)
	{
		return Engine.Prefab(() =>
		{
			GameObject root = new GameObject(name);
			root.AddComponent<BoxCollider>();
			root.AddComponent<UITextureInstanced>();
			if (withCost)
				SceneBuilder.Label(root, "Cost");
			return root;
		});
	}

	static UITabButton TabButton(GameObject button)
	{
		UITabButton tab = button.AddComponent<UITabButton>();
		tab.spriteEnabled = SceneBuilder.Sprite(button, "Selected", "tab_selected");
		tab.spriteDisabled = SceneBuilder.Sprite(button, "Unselected", "tab_unselected");
		return tab;
	}

	// ---- helpers ----

	/// <summary>
	/// A panel root: a UIPanel and the tween MainMenu plays to show and hide it. The fades are
	/// short, so the panel left behind is gone within the few frames that follow a tap.
	/// </summary>
	static GameObject Panel(GameObject menuObject, string name, bool disableTitle)
	{
		GameObject panel = SceneBuilder.Child(menuObject, name);
		panel.AddComponent<UIPanel>();
		Fade(panel, 0.1f);
		if (disableTitle)
			panel.AddComponent<PanelDisableTitle>();
		return panel;
	}

	/// <summary>A fade from clear to white, waiting to be played.</summary>
	static TweenColor Fade(GameObject go, float duration)
	{
		TweenColor tween = go.AddComponent<TweenColor>();
		tween.from = new Color(1f, 1f, 1f, 0f);
		tween.to = Color.white;
		tween.duration = duration;
		tween.enabled = false;
		return tween;
	}

	static UITextureInstanced TextureWidget(GameObject parent, string name)
	{
		return SceneBuilder.Child<UITextureInstanced>(parent, name);
	}

	/// <summary>A text field: a collider to take the touch and a label showing the prompt, then the text.</summary>
	static UIInput TextInput(GameObject parent, string name, string prompt)
	{
		GameObject go = SceneBuilder.Child(parent, name);
		go.AddComponent<BoxCollider>();
		SceneBuilder.Sprite(go, "Background", "input_field");
		UIInput input = go.AddComponent<UIInput>();
		input.label = SceneBuilder.Label(go, "Label", prompt);
		return input;
	}

	/// <summary>A back button to a panel, also taken by the device's back key.</summary>
	static GameObject Back(GameObject parent, GameObject panel)
	{
		MenuTransition transition = SceneBuilder.Button<MenuTransition>(parent, "Back", "BACK");
		transition.NextPanel = panel;
		transition.gameObject.AddComponent<BackButton>();
		return transition.gameObject;
	}

	static UISprite ButtonBackground(GameObject button)
	{
		return button.transform.Find("Background").GetComponent<UISprite>();
	}
}
