// Start: stands in for the game level's interface (HUD, scoreboard, powerup buttons, round intro, game over, tutorial), under its own game camera.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-game interface under the GameUI camera, which Game shows and hides with the other game
/// cameras. Far above the water, so its colliders never meet a boat. Local units are screen
/// pixels at UIDistance in front of the camera, the origin at the screen's centre.
/// </summary>
public static partial class GameLevelScene
{
	static readonly Vector3 UILocation = new Vector3(0f, 10000f, 0f);
	const float UIDistance = 665f;

	/// <summary>The replay banner's skip button, wired to the TurnManager once it is built.</summary>
	static UIButtonMessage skipReplayButton;

	/// <summary>
	/// RegisterGameCamera goes on last, so the interface's components start on the level's first
	/// frame before it hides the camera.
	/// </summary>
	static void BuildHud()
	{
		GameObject ui = new GameObject("GameUI");
		ui.transform.position = UILocation;
		SceneBuilder.Add<Camera>(ui, c => { c.depth = 1f; c.cullingMask = 1 << UILayer; });

		UIPanel hud = Panel(ui, "HUD");
		BuildScoreboard(hud.gameObject);
		BuildPowerupButtons(hud.gameObject);
		BuildTimingIndicator(hud.gameObject);
		BuildRoundIntro(hud.gameObject);
		// QUIT has a panel of its own, so it stays on screen when GameOver turns the HUD off.
		GameObject quit = Button(Panel(ui, "Quit").gameObject, "QuitButton", "QUIT", 440f, 250f, 120f, 56f);
		quit.AddComponent<LoadMainMenuOnPress>();
		quit.AddComponent<BackButton>();
		BuildWaitBanner(hud.gameObject);
		BuildReplayBanner(hud.gameObject);

		BuildGameOver(ui, hud);
		BuildTutorial(ui, hud);

		Utility.SetLayerRecursively(ui, UILayer);
		ui.AddComponent<RegisterGameCamera>();
	}

	#region Scoreboard, powerups, timing

	static void BuildScoreboard(GameObject hud)
	{
		GameObject board = SceneBuilder.Child(hud, "Scoreboard");
		ScoreboardSide(board, "P1", true, -1f);
		ScoreboardSide(board, "P2", false, 1f);
	}

	/// <summary>One player's name, score, ship icon and ships left this round; side -1 is the left.</summary>
	static void ScoreboardSide(GameObject board, string name, bool player1, float side)
	{
		GameObject root = SceneBuilder.Child(board, name);
		root.transform.localPosition = new Vector3(side * 300f, 330f, 0f);

		UILabel nameLabel = Text(root, "Name", "", 0f, 20f, 28f);
		SceneBuilder.Add<ScoreboardName>(nameLabel.gameObject, s => s.Faction1 = player1);

		UILabel score = Text(root, "Score", "0", -side * 150f, 0f, 48f);
		SceneBuilder.Add<ScoreboardScore>(score.gameObject, s => s.Faction1 = player1);

		UITextureInstanced icon = Place(SceneBuilder.Child<UITextureInstanced>(root, "Icon"), side * 130f, 0f, 64f);
		icon.material = PlainMaterial("scoreboard_icon");
		SceneBuilder.Add<ScoreboardFactionIcon>(icon.gameObject, s => { s.sprite = icon; s.faction1 = player1; });

		GameObject ships = SceneBuilder.Child(root, "Ships");
		ships.transform.localPosition = new Vector3(0f, -25f, 0f);
		ScoreboardShipCounter counter = ships.AddComponent<ScoreboardShipCounter>();
		counter.Faction1 = player1;
		for (int i = 0; i < TurnManager.NUM_BOATS_PER_PLAYER; i++)
			counter.counters.Add(Place(SceneBuilder.Sprite(ships, "Ship" + (i + 1), counter.spriteNameFull), (i - 1.5f) * 30f, 0f, 24f));
	}

	/// <summary>
	/// Three buttons a player (passive, faction power and chosen power), resting in the bottom
	/// corners; an available power pops out to one of three slots in the middle, or the centre slot
	/// when it is the only one.
	/// </summary>
	static void BuildPowerupButtons(GameObject hud)
	{
		GameObject root = SceneBuilder.Child(hud, "Powerups");
		PowerupManagerWiring manager = pendingPowerupManagerWiring = new PowerupManagerWiring();
		for (int player = 1; player <= 2; player++)
		{
			float side = player == 1 ? -1f : 1f;
			for (int i = 0; i < 3; i++)
			{
				GameObject go = SceneBuilder.Child(root, "P" + player + "Power" + (i + 1));
				go.transform.localPosition = new Vector3(side * (450f - i * 85f), -320f, 0f);
				SceneBuilder.Add<BoxCollider>(go, c => c.size = new Vector3(80f, 80f, 1f));
				UITextureInstanced icon = Place(SceneBuilder.Child<UITextureInstanced>(go, "Icon"), 0f, 0f, 80f);
				icon.material = PlainMaterial("powerup_icon");
				UITexture timer = Place(SceneBuilder.Child<UITexture>(go, "Timer"), 0f, 0f, 80f);
				timer.material = PlainMaterial("powerup_timer");
				timer.mainTexture = SceneBuilder.Texture("powerup_timer");
				PowerupButton button = go.AddComponent<PowerupButton>();
				button.mainSprite = icon;
				button.timerSprite = timer;
				button.availablePositionRequest = i;
				button.player1 = player == 1;
				button.clickSound = SceneBuilder.Clip("powerup_click", 0.3f);
				manager.buttons.Add(button);
			}
		}
		GameObject slots = SceneBuilder.Child(root, "AvailableSlots");
		for (int i = 0; i < 3; i++)
		{
			GameObject slot = SceneBuilder.Child(slots, "Slot" + (i + 1));
			slot.transform.localPosition = new Vector3((i - 1) * 160f, -160f, 0f);
			manager.positions.Add(slot.transform);
		}
		GameObject center = SceneBuilder.Child(slots, "Center");
		center.transform.localPosition = new Vector3(0f, -160f, 0f);
		manager.centered = center.transform;
	}

	/// <summary>What BuildPowerupButtons made for the PowerupManager, which is built after the interface.</summary>
	class PowerupManagerWiring
	{
		public List<PowerupButton> buttons = new List<PowerupButton>();
		public List<Transform> positions = new List<Transform>();
		public Transform centered;
	}

	static PowerupManagerWiring pendingPowerupManagerWiring;

	static void WirePowerupManager(PowerupManager manager)
	{
		manager.allButtons = pendingPowerupManagerWiring.buttons;
		manager.availablePositions = pendingPowerupManagerWiring.positions;
		manager.availablePositionCentered = pendingPowerupManagerWiring.centered;
		pendingPowerupManagerWiring = null;
	}

	/// <summary>
	/// The launch timing meter: two circles that close in while the player pulls back, coloured by
	/// the timing band, and the perfect launch sign with its coin.
	/// </summary>
	static void BuildTimingIndicator(GameObject hud)
	{
		GameObject root = SceneBuilder.Child(hud, "TimingIndicator");
		root.transform.localPosition = new Vector3(0f, -240f, 0f);
		FireModeTimingIndicator indicator = root.AddComponent<FireModeTimingIndicator>();
		UISprite mover1 = Place(SceneBuilder.Sprite(root, "Mover1", "timing_circle"), 0f, 0f, 48f);
		UISprite mover2 = Place(SceneBuilder.Sprite(root, "Mover2", "timing_circle"), 0f, 0f, 48f);
		UISprite target = Place(SceneBuilder.Sprite(root, "Target", "timing_target"), 0f, 0f, 56f);
		UISprite perfect = Place(SceneBuilder.Sprite(root, "Perfect", "perfect_launch"), 0f, 90f, 200f);
		Fade(perfect.gameObject, Color.white, Color.white, 0.6f);
		UISprite coin = Place(SceneBuilder.Sprite(root, "PerfectCoin", "coin"), -30f, 30f, 40f);
		UILabel coinLabel = Text(root, "PerfectCoinLabel", "+1", 20f, 30f, 32f);
		GameObject particles = SceneBuilder.Child(root, "PerfectParticles");
		SceneBuilder.Add<ParticleSystem>(particles, p => p.duration = 1f);

		indicator.mover1 = mover1.gameObject;
		indicator.mover2 = mover2.gameObject;
		indicator.colorSprites = new List<UISprite> { mover1, mover2 };
		indicator.indicatorSprites = new List<UISprite> { mover1, mover2, target };
		indicator.perfectSprite = perfect;
		indicator.perfectCoinLabel = coinLabel;
		indicator.perfectCoinSprite = coin;
		indicator.perfectParticles = particles;
		indicator.maxDistance = 300f;
		indicator.coinGetSound = SceneBuilder.Clip("coin_get", 0.5f);
	}

	#endregion

	#region Round intro, banners

	/// <summary>
	/// "Round N" with the starting player's name and faction logo: In fades them in; Out is the hold
	/// before RoundIntro hides itself (a tween with no widget of its own).
	/// </summary>
	static void BuildRoundIntro(GameObject hud)
	{
		GameObject root = SceneBuilder.Child(hud, "RoundIntro");
		root.transform.localPosition = new Vector3(0f, 100f, 0f);
		RoundIntro intro = root.AddComponent<RoundIntro>();

		GameObject tweenIn = SceneBuilder.Child(root, "In");
		UISprite banner = Place(SceneBuilder.Sprite(tweenIn, "Banner", "round_banner"), 0f, 0f, 1f);
		banner.transform.localScale = new Vector3(600f, 200f, 1f);
		intro.roundLabel = Text(tweenIn, "Round", "Round 1", 0f, 40f, 56f);
		intro.playerLabel = Text(tweenIn, "Player", "", 0f, -30f, 36f);
		intro.icon = Place(SceneBuilder.Child<UITextureInstanced>(tweenIn, "Icon"), -220f, 0f, 96f);
		intro.icon.material = PlainMaterial("round_intro_icon");
		foreach (UIWidget widget in new UIWidget[] { banner, intro.roundLabel, intro.playerLabel, intro.icon })
			Fade(widget.gameObject, Color.clear, Color.white, 0.4f);
		intro.tweenStarterIn = tweenIn.AddComponent<TweenStarter>();

		GameObject tweenOut = SceneBuilder.Child(root, "Out");
		Fade(tweenOut, Color.white, Color.clear, 0.4f);
		intro.tweenStarterOut = tweenOut.AddComponent<TweenStarter>();
	}

	/// <summary>
	/// Shown while an online game waits for the opponent (TurnManager posts the two notifications);
	/// its content starts hidden, and EnableOnNotify shows it with its children.
	/// </summary>
	static void BuildWaitBanner(GameObject hud)
	{
		GameObject root = SceneBuilder.Child(hud, "WaitBanner");
		root.transform.localPosition = new Vector3(0f, 160f, 0f);
		SceneBuilder.Add<EnableOnNotify>(root, e => e.NotifyType = NotificationType.OnDisplayWaitBanner);
		SceneBuilder.Add<DisableOnNotify>(root, d => d.NotifyType = NotificationType.OnHideWaitBanner);
		SceneBuilder.Add<DisableOnNotify>(root, d => d.NotifyType = NotificationType.OnReturnMainMenu);
		UISprite background = SceneBuilder.Sprite(root, "Background", "banner");
		background.transform.localScale = new Vector3(640f, 90f, 1f);
		background.gameObject.SetActive(false);
		Text(root, "Label", "Waiting for your opponent's turn...", 0f, 0f, 32f).gameObject.SetActive(false);
	}

	/// <summary>Shown while an online game replays the opponent's turns; Skip asks TurnManager.SkipReplay.</summary>
	static void BuildReplayBanner(GameObject hud)
	{
		GameObject root = SceneBuilder.Child(hud, "ReplayBanner");
		root.transform.localPosition = new Vector3(0f, 250f, 0f);
		SceneBuilder.Add<EnableOnNotify>(root, e => e.NotifyType = NotificationType.OnReplayStart);
		SceneBuilder.Add<DisableOnNotify>(root, d => d.NotifyType = NotificationType.OnReplayEnd);
		SceneBuilder.Add<DisableOnNotify>(root, d => d.NotifyType = NotificationType.OnReturnMainMenu);
		Text(root, "Label", "Replaying your opponent's turn", 0f, 0f, 30f).gameObject.SetActive(false);
		GameObject skip = Button(root, "SkipButton", "SKIP", 0f, -55f, 140f, 50f, null, "SkipReplay");
		skip.SetActive(false);
		skipReplayButton = skip.GetComponent<UIButtonMessage>();
	}

	static void WireReplayBanner(GameObject turnManager)
	{
		skipReplayButton.target = turnManager;
		skipReplayButton = null;
	}

	#endregion

	#region Game over

	/// <summary>
	/// GameOver on its own panel (it turns the HUD panel off while it shows); its children are
	/// hidden by its Awake and shown when the game ends: the result, both players, the win or lose
	/// animation, and the coins content (coins, rematch, quit), which a game against the computer
	/// shows too, or the offline one (pass-and-play, which leaves by QUIT).
	/// </summary>
	static void BuildGameOver(GameObject ui, UIPanel hud)
	{
		UIPanel panel = Panel(ui, "GameOver");
		GameObject root = panel.gameObject;
		root.AddComponent<AudioSource>();
		GameOver gameOver = root.AddComponent<GameOver>();
		gameOver.gamePanel = hud;
		gameOver.audioWin = SceneBuilder.Clip("game_win", 2f);
		gameOver.audioLose = SceneBuilder.Clip("game_lose", 2f);

		GameObject background = SceneBuilder.Child(root, "Background");
		SceneBuilder.Sprite(background, "Sprite", "gameover_background").transform.localScale = new Vector3(1024f, 768f, 1f);
		SceneBuilder.Add<BoxCollider>(background, c => c.size = new Vector3(1024f, 768f, 1f));
		SceneBuilder.Add<UIButtonMessage>(background, m => { m.target = root; m.functionName = "OnClickBackground"; });

		gameOver.playerLabel = Text(root, "Result", "", 0f, 250f, 64f);
		GameOverSide(root, "Player1", -220f, out gameOver.player1, out gameOver.scoreLabel1, out gameOver.icon1, out gameOver.iconOverlay1);
		GameOverSide(root, "Player2", 220f, out gameOver.player2, out gameOver.scoreLabel2, out gameOver.icon2, out gameOver.iconOverlay2);

		gameOver.winnerAnim = ResultAnimation(root, "WinnerAnim", "gameover_winner");
		gameOver.loserAnim = ResultAnimation(root, "LoserAnim", "gameover_loser");
		GameObject confetti = SceneBuilder.Child(root, "Confetti");
		SceneBuilder.Add<ParticleSystem>(confetti, p => { p.duration = 3f; p.playOnAwake = true; });
		gameOver.confetti = confetti;

		GameObject online = SceneBuilder.Child(root, "ContentOnline");
		gameOver.contentOnline = online;
		gameOver.tweenStarterOnline = online.AddComponent<TweenStarter>();
		Fade(Place(SceneBuilder.Sprite(online, "Panel", "gameover_coins"), 0f, -120f, 1f).gameObject, Color.clear, Color.white, 0.5f)
			.transform.localScale = new Vector3(520f, 240f, 1f);
		for (int i = 0; i < 4; i++)
		{
			GameObject item = SceneBuilder.Child(online, "CoinItem" + (i + 1));
			item.transform.localPosition = new Vector3(0f, -50f - i * 40f, 0f);
			GameOverCoinItem coinItem = item.AddComponent<GameOverCoinItem>();
			coinItem.descLabel = Text(item, "Desc", "", -100f, 0f, 28f);
			coinItem.coinLabel = Text(item, "Coins", "0", 150f, 0f, 28f);
			SceneBuilder.Add<TweenCount>(coinItem.coinLabel.gameObject, t => { t.label = coinItem.coinLabel; t.duration = 1f; t.enabled = false; });
			gameOver.coinItems.Add(coinItem);
		}
		gameOver.rematchButton = Button(online, "RematchButton", "REMATCH", -130f, -300f, 220f, 70f, root, "OnClickRematch");
		gameOver.quitButtonOnline = Button(online, "MainMenuButton", "MAIN MENU", 130f, -300f, 220f, 70f);
		gameOver.quitButtonOnline.AddComponent<LoadMainMenuOnPress>();
		// A game against the computer shows its coins too, so its button sits with the coins.
		gameOver.quitButtonSinglePlayer = Button(online, "SinglePlayerMainMenuButton", "MAIN MENU", 0f, -300f, 220f, 70f);
		gameOver.quitButtonSinglePlayer.AddComponent<LoadMainMenuOnPress>();

		GameObject offline = SceneBuilder.Child(root, "ContentOffline");
		gameOver.contentOffline = offline;
		gameOver.tweenStarterOffline = offline.AddComponent<TweenStarter>();
	}

	static void GameOverSide(GameObject root, string name, float x, out UILabel player, out UILabel score, out UITextureInstanced icon, out UISprite overlay)
	{
		GameObject side = SceneBuilder.Child(root, name);
		side.transform.localPosition = new Vector3(x, 80f, 0f);
		icon = Place(SceneBuilder.Child<UITextureInstanced>(side, "Icon"), 0f, 40f, 128f);
		icon.material = PlainMaterial("gameover_icon");
		overlay = Place(SceneBuilder.Sprite(side, "Overlay", "i_Winner"), 0f, 40f, 1f);
		player = Text(side, "Name", "", 0f, -50f, 32f);
		score = Text(side, "Score", "0", 0f, -100f, 56f);
	}

	static Animation ResultAnimation(GameObject root, string name, string spriteName)
	{
		GameObject go = SceneBuilder.Child(root, name);
		Place(SceneBuilder.Sprite(go, "Sprite", spriteName), 0f, 160f, 1f).transform.localScale = new Vector3(400f, 120f, 1f);
		AnimationClip clip = AnimationClip.Create(name.ToLowerInvariant(), 1.5f);
		return SceneBuilder.Add<Animation>(go, a => { a.clip = clip; a.playAutomatically = false; a.AddClip(clip, clip.name); });
	}

	#endregion

	#region Tutorial

	/// <summary>
	/// The tutorial's own panel (the HUD panel is off during its intro): TutorialManager with the
	/// logo, the START button, the Yes/No answer, the status banner, and the hint prompts that show
	/// on the tutorial's steps until the step is done.
	/// </summary>
	static void BuildTutorial(GameObject ui, UIPanel hud)
	{
		UIPanel panel = Panel(ui, "Tutorial");
		GameObject root = panel.gameObject;
		TutorialManager manager = root.AddComponent<TutorialManager>();
		manager.mainUIPanel = hud;
		manager.tutorialPanel = panel;

		UISprite logo = Place(SceneBuilder.Sprite(root, "Logo", "title_logo"), 0f, 150f, 1f);
		logo.transform.localScale = new Vector3(600f, 260f, 1f);
		manager.logo = logo;
		manager.logoTween = Fade(logo.gameObject, Color.white, Color.clear, 1f);

		manager.startButton = Button(root, "StartButton", "START", 0f, -200f, 260f, 90f, root, "OnClickStart");
		GameObject yesNo = SceneBuilder.Child(root, "YesNoButtons");
		yesNo.transform.localPosition = new Vector3(0f, -220f, 0f);
		Button(yesNo, "Yes", "YES", -130f, 0f, 200f, 80f, root, "OnClickYes");
		Button(yesNo, "No", "NO", 130f, 0f, 200f, 80f, root, "OnClickNo");
		manager.yesNoButtons = yesNo;

		BuildStatusBanner(root);

		GameObject prompts = SceneBuilder.Child(root, "Prompts");
		Prompt(prompts, "MovePrompt", "tutorial_drag_arrow_sideways", -40f, NotificationType.OnTutorialMoveStart, NotificationType.OnTutorialMoveComplete);
		Prompt(prompts, "LaunchPrompt", "tutorial_pull_ship_back", -40f, NotificationType.OnTutorialLaunchStart, NotificationType.OnTutorialLaunchComplete);
		Prompt(prompts, "PowerPrompt", "tutorial_tap_power", -200f, NotificationType.OnTutorialPowerupStart, NotificationType.OnTutorialPowerupComplete);
	}

	static void BuildStatusBanner(GameObject parent)
	{
		GameObject root = SceneBuilder.Child(parent, "StatusBanner");
		root.transform.localPosition = new Vector3(0f, 150f, 0f);
		TutorialStatusBanner banner = root.AddComponent<TutorialStatusBanner>();
		banner.background = SceneBuilder.Sprite(root, "Background", "banner");
		banner.background.transform.localScale = new Vector3(760f, 158f, 1f);
		banner.tweenBackground = Fade(banner.background.gameObject, Color.clear, Color.white, 0.3f);
		banner.label = Text(root, "Label", "", 0f, 0f, 30f);
		banner.label.lineWidth = 700;
		banner.tween = Fade(banner.label.gameObject, Color.clear, Color.white, 0.3f);
		banner.nextButton = Button(root, "NextButton", "NEXT", 0f, -200f, 200f, 70f, root, "OnClickNext");
	}

	/// <summary>A hint that shows (and repeats) from a step's start notification until its stop.</summary>
	static void Prompt(GameObject parent, string name, string spriteName, float y, NotificationType start, NotificationType stop)
	{
		UISprite sprite = Place(SceneBuilder.Sprite(parent, name, spriteName), 0f, y, 1f);
		sprite.transform.localScale = new Vector3(256f, 128f, 1f);
		Tutorial tutorial = sprite.gameObject.AddComponent<Tutorial>();
		tutorial.sprite = sprite;
		tutorial.tween = Fade(sprite.gameObject, new Color(1f, 1f, 1f, 0.6f), Color.white, 1.5f);
		tutorial.notifyStart = start;
		tutorial.notificationsStop = new List<NotificationType> { stop };
		tutorial.numTimesToActivate = 0;
		tutorial.timeBeforeShowInitial = 1f;
		tutorial.timeBeforeShowRecurring = 1f;
	}

	#endregion

	#region Widgets

	static UIPanel Panel(GameObject ui, string name)
	{
		UIPanel panel = SceneBuilder.Child<UIPanel>(ui, name);
		panel.transform.localPosition = new Vector3(0f, 0f, UIDistance);
		return panel;
	}

	static T Place<T>(T widget, float x, float y, float size) where T : Component
	{
		widget.transform.localPosition = new Vector3(x, y, 0f);
		widget.transform.localScale = new Vector3(size, size, 1f);
		return widget;
	}

	static UILabel Text(GameObject parent, string name, string text, float x, float y, float size)
	{
		return Place(SceneBuilder.Label(parent, name, text), x, y, size);
	}

	/// <summary>A button of w by h pixels: its collider, background and caption sized to it.</summary>
	static GameObject Button(GameObject parent, string name, string caption, float x, float y, float w, float h, GameObject target = null, string functionName = null)
	{
		GameObject button = SceneBuilder.Button(parent, name, caption, target, functionName);
		button.transform.localPosition = new Vector3(x, y, 0f);
		button.GetComponent<BoxCollider>().size = new Vector3(w, h, 1f);
		button.GetComponentInChildren<UISprite>().transform.localScale = new Vector3(w, h, 1f);
		UILabel label = button.GetComponentInChildren<UILabel>();
		if (label != null)
			label.transform.localScale = new Vector3(h * 0.45f, h * 0.45f, 1f);
		return button;
	}

	/// <summary>A colour tween on the object's widget, idle until played.</summary>
	static TweenColor Fade(GameObject go, Color from, Color to, float duration)
	{
		return SceneBuilder.Add<TweenColor>(go, t => { t.from = from; t.to = to; t.duration = duration; t.enabled = false; });
	}

	#endregion
}
