// Start: the Resources that the game loads (data lists, HD atlas swap, HD icons, announcer clips), made in code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registers with the engine everything the code loads from Resources, under the paths the code
/// uses: the data lists (factions, powerups, consumables, avatars, treasures) as prefabs holding
/// their list component, the HD atlas swap and its HD icons, and the announcer's clips. Art and
/// sound are blank placeholders. Prices are not here: the game reads them from the server's game
/// data, keyed by KeyName (faction_, skin_, avatar_) and by consumable object name.
/// </summary>
public static partial class GameResources
{
	public const string FactionsPath = "prefabs/factions";
	public const string PowerupsPath = "prefabs/powerups";
	public const string ConsumablesPath = "prefabs/consumables";
	public const string AvatarsPath = "prefabs/avatars";
	public const string TreasuresPath = "prefabs/treasures";
	public const string AtlasSwapPath = "ui/HDAtlasSwap";
	public const string AnnouncerPath = "audio/announcer/";
	public const string HDTexturePath = "ui/texture/";

	public const string CoinDoubler = "com.calvevan.eotw.coin_doubler";
	public const string ExtraGames = "com.calvevan.eotw.extra_games";

	/// <summary>Round lines the announcer has: round_1 up to this; later rounds play none.</summary>
	public const int AnnouncerRounds = 10;

	private class FactionData
	{
		public string id, name, power, passive;
		public string[] skins; // id, name, id, name...
		public FactionData(string id, string name, string power, string passive, params string[] skins)
		{
			this.id = id; this.name = name; this.power = power; this.passive = passive; this.skins = skins;
		}
	}

	// Faction 0 is the unknown faction (an opponent not chosen yet), with no powers. Game's
	// UseDefaultFactions picks faction 5 skin 0 and faction 3 skin 1.
	private static readonly FactionData[] factions = {
		new FactionData("unknown", "Unknown", null, null, "unknown", "Unknown Ship"),
		new FactionData("starter", "Harbor Crew", "anchor_bronze", "lucky_coin", "starter_red", "Red Sloop", "starter_blue", "Blue Sloop"),
		new FactionData("pirates", "Pirates", "broadside", "undertow", "pirates_black", "Black Galleon", "pirates_crimson", "Crimson Galleon"),
		new FactionData("navy", "Royal Navy", "royal_crown", "anchor_chain", "navy_blue", "Blue Frigate", "navy_white", "White Frigate"),
		new FactionData("vikings", "Vikings", "war_horn", "iron_hull", "vikings_longship", "Longship", "vikings_dragon", "Dragon Ship"),
		new FactionData("phantoms", "Phantom Fleet", "ghost_ship", "sea_fog", "phantoms_grey", "Grey Wraith", "phantoms_green", "Green Wraith"),
	};

	// Consumables: each offers the powerup of the same name (the server prices it by this name).
	private static readonly string[] consumables = {
		"anchor_silver", "queens_breath", "second_chance", "giant_hull", "spyglass", "blessed_waters",
	};

	// Avatars: key and name; the first is the default picture.
	private static readonly string[] avatars = {
		"sailor", "Sailor", "captain", "Captain", "pirate", "Pirate", "mermaid", "Mermaid", "kraken", "Kraken",
	};

	private class TreasureData
	{
		public string id, product, name, description, descriptionShort, highlight;
		public bool consumable;
		public int coins, dollars;
		public TreasureData(string id, string product, bool consumable, int coins, int dollars, string name, string description, string descriptionShort, string highlight)
		{
			this.id = id; this.product = product; this.consumable = consumable; this.coins = coins; this.dollars = dollars;
			this.name = name; this.description = description; this.descriptionShort = descriptionShort; this.highlight = highlight;
		}
	}

	// Treasures (bought with real money): coin packs (consumable), and the coin doubler and extra
	// games that GameOver and ServerUserInstance look up (owned once bought). Descriptions hold the
	// two characters \n, which TreasuresPageItem turns into a line break.
	private static readonly TreasureData[] treasures = {
		new TreasureData("coins_small", "com.calvevan.eotw.coins_small", true, 500, 1,
			"Pouch of Coins", "500 coins to unlock captains,\\nships and powers.", "500 coins", ""),
		new TreasureData("coins_medium", "com.calvevan.eotw.coins_medium", true, 1500, 3,
			"Chest of Coins", "1500 coins to unlock captains,\\nships and powers.", "1500 coins", "POPULAR"),
		new TreasureData("coins_large", "com.calvevan.eotw.coins_large", true, 4000, 5,
			"Hoard of Coins", "4000 coins to unlock captains,\\nships and powers.", "4000 coins", "BEST VALUE"),
		new TreasureData("coin_doubler", CoinDoubler, false, 0, 3,
			"Coin Doubler", "Earn twice the coins at the end of every match.\\nYours to keep.", "Double coins after every match", ""),
		new TreasureData("extra_games", ExtraGames, false, 0, 2,
			"Extra Games", "Play up to 30 online games at once,\\ninstead of 10.", "Up to 30 online games", ""),
	};

	private static readonly string[] announcerLines = {
		"fall", "fall_fast", "game_changer", "perfect_launch", "select_powerup", "tutorial_start", "you_win", "you_lose",
	};

	public static void Register()
	{
		Resources.Register(PowerupsPath, () => Engine.Prefab(BuildPowerups));
		Resources.Register(FactionsPath, () => Engine.Prefab(BuildFactions));
		Resources.Register(ConsumablesPath, () => Engine.Prefab(BuildConsumables));
		Resources.Register(AvatarsPath, () => Engine.Prefab(BuildAvatars));
		Resources.Register(TreasuresPath, () => Engine.Prefab(BuildTreasures));
		Resources.Register(AtlasSwapPath, () => Engine.Prefab(BuildAtlasSwap));

		foreach (string line in announcerLines)
			RegisterClip(AnnouncerPath + line, "announcer_" + line, 1.5f);
		for (int round = 1; round <= AnnouncerRounds; round++)
			RegisterClip(AnnouncerPath + "round_" + round, "announcer_round_" + round, 1f);

		RegisterHDIcons();
	}

	private static void RegisterClip(string path, string name, float seconds)
	{
		Resources.Register(path, () => SceneBuilder.Clip(name, seconds));
	}

	/// <summary>Shared definitions: the lists refer to the powerups of the powerups list.</summary>
	private static PowerupDefinition Power(string id)
	{
		if (id == null)
			return null;
		GameObject list = (GameObject)Resources.Load(PowerupsPath);
		foreach (PowerupDefinition power in list.GetComponent<PowerupsList>().list)
			if (power.name == id)
				return power;
		Debug.LogError("GameResources: no powerup " + id);
		return null;
	}

	// ---- factions and skins ----

	private static GameObject BuildFactions()
	{
		GameObject root = new GameObject("factions");
		FactionList factionList = root.AddComponent<FactionList>();
		foreach (FactionData data in factions)
		{
			GameObject go = SceneBuilder.Child(root, data.id);
			Faction faction = go.AddComponent<Faction>();
			faction.serializedName = data.id;
			faction.displayName = data.name;
			faction.iconShipPage = SceneBuilder.Texture("captain_" + data.id);
			faction.logo = SceneBuilder.Texture("logo_" + data.id);
			faction.powerup = Power(data.power);
			faction.powerupPassive = Power(data.passive);
			faction.voices = Voices(data.id, faction.powerup);
			faction.skins = new List<FactionSkin>();
			for (int i = 0; i < data.skins.Length; i += 2)
			{
				string skinId = data.skins[i];
				FactionSkin skin = SceneBuilder.Child<FactionSkin>(go, skinId);
				skin.serializedName = skinId;
				skin.displayName = data.skins[i + 1];
				skin.icon = SceneBuilder.Texture("ship_" + skinId);
				skin.meshPrefab = ShipMesh(skinId);
				faction.skins.Add(skin);
			}
			factionList.list.Add(faction);
		}
		return root;
	}

	/// <summary>A ship's model: a plain object with a renderer and its own textured material.</summary>
	private static GameObject ShipMesh(string skinId)
	{
		return Engine.Prefab(() =>
		{
			GameObject ship = new GameObject("ship_" + skinId);
			MeshRenderer renderer = ship.AddComponent<MeshRenderer>();
			renderer.sharedMaterial = TexturedMaterial("mat_ship_" + skinId, "Diffuse", "tex_ship_" + skinId);
			return ship;
		});
	}

	private static Material TexturedMaterial(string name, string shader, string textureName)
	{
		Material material = new Material(Shader.Find(shader));
		material.name = name;
		if (textureName != null)
			material.mainTexture = SceneBuilder.Texture(textureName);
		return material;
	}

	/// <summary>Every line of a captain's voice: one blank clip each, the powerup line for its power.</summary>
	private static VoiceSet Voices(string factionId, PowerupDefinition power)
	{
		VoiceSet voices = new VoiceSet();
		voices.Fall = Voice(factionId, "fall");
		voices.ShootOff = Voice(factionId, "shoot_off");
		voices.HitReactionEnemy = Voice(factionId, "hit_enemy");
		voices.HitReactionFriendly = Voice(factionId, "hit_friendly");
		voices.TeamSelect = Voice(factionId, "team_select");
		voices.LaunchSlow = Voice(factionId, "launch_slow");
		voices.LaunchGood = Voice(factionId, "launch_good");
		voices.LaunchFast = Voice(factionId, "launch_fast");
		voices.RoundStart = Voice(factionId, "round_start");
		voices.WinGame = Voice(factionId, "win");
		voices.LoseGame = Voice(factionId, "lose");
		voices.ViewSkins = Voice(factionId, "view_skins");
		for (int i = 0; i < voices.Stops.Count; i++)
			voices.Stops[i] = Voice(factionId, "stop_" + i);
		voices.Powerups = new List<VoiceSet.PowerupSound>();
		if (power != null)
		{
			VoiceSet.PowerupSound line = new VoiceSet.PowerupSound();
			line.powerup = power;
			line.sound = Voice(factionId, "powerup");
			voices.Powerups.Add(line);
		}
		return voices;
	}

	private static VoiceSet.RandomSound Voice(string factionId, string line)
	{
		VoiceSet.RandomSound sound = new VoiceSet.RandomSound();
		sound.Sounds = new List<AudioClip> { SceneBuilder.Clip("vo_" + factionId + "_" + line, 0.5f) };
		return sound;
	}

	// ---- consumables, avatars, treasures ----

	private static GameObject BuildConsumables()
	{
		GameObject root = new GameObject("consumables");
		ConsumablesList consumableList = root.AddComponent<ConsumablesList>();
		foreach (string id in consumables)
		{
			ConsumableDefinition consumable = SceneBuilder.Child<ConsumableDefinition>(root, id);
			consumable.powerup = Power(id);
			consumable.displayName = consumable.powerup.displayName;
			consumableList.list.Add(consumable);
		}
		return root;
	}

	private static GameObject BuildAvatars()
	{
		GameObject root = new GameObject("avatars");
		AvatarList avatarList = root.AddComponent<AvatarList>();
		for (int i = 0; i < avatars.Length; i += 2)
		{
			AvatarDefinition avatar = SceneBuilder.Child<AvatarDefinition>(root, avatars[i]);
			avatar.serializedName = avatars[i];
			avatar.displayName = avatars[i + 1];
			avatar.icon = SceneBuilder.Texture("avatar_" + avatars[i]);
			avatarList.list.Add(avatar);
		}
		avatarList.defaultAvatar = avatarList.list[0].icon;
		return root;
	}

	private static GameObject BuildTreasures()
	{
		GameObject root = new GameObject("treasures");
		TreasuresList treasureList = root.AddComponent<TreasuresList>();
		foreach (TreasureData data in treasures)
		{
			TreasureDefinition treasure = SceneBuilder.Child<TreasureDefinition>(root, data.id);
			treasure.productIdentifier = data.product;
			treasure.samsungSku = "eotw_" + data.id;
			treasure.consumable = data.consumable;
			treasure.numCoins = data.coins;
			treasure.analyticsCost = data.dollars;
			treasure.displayName = data.name;
			treasure.description = data.description;
			treasure.descriptionShort = data.descriptionShort;
			treasure.highlightText = data.highlight;
			treasure.showCoin = data.consumable;
			treasure.icon = SceneBuilder.Texture("treasure_" + data.id);
			treasureList.list.Add(treasure);
		}
		return root;
	}

	// ---- HD assets ----

	/// <summary>
	/// The HD swap: the reference atlas and font that the UI would point at, each forwarding to
	/// its SD asset, and the HD atlas, font and texture that replace them. The assets are
	/// prefabs of their own, so an instantiated swap changes the shared ones.
	/// </summary>
	private static GameObject BuildAtlasSwap()
	{
		UIAtlas atlasSD = Engine.Prefab(() => new GameObject("AtlasSD")).AddComponent<UIAtlas>();
		UIAtlas atlasHD = Engine.Prefab(() => new GameObject("AtlasHD")).AddComponent<UIAtlas>();
		UIAtlas refAtlas = Engine.Prefab(() => new GameObject("AtlasRef")).AddComponent<UIAtlas>();
		refAtlas.replacement = atlasSD;

		UIFont fontSD = Engine.Prefab(() => new GameObject("FontSD")).AddComponent<UIFont>();
		UIFont fontHD = Engine.Prefab(() => new GameObject("FontHD")).AddComponent<UIFont>();
		UIFont refFont = Engine.Prefab(() => new GameObject("FontRef")).AddComponent<UIFont>();
		refFont.replacement = fontSD;

		GameObject root = new GameObject("HDAtlasSwap");
		AtlasSwap swap = root.AddComponent<AtlasSwap>();
		swap.refAtlas = refAtlas;
		swap.atlas = atlasHD;
		AtlasSwap.FontSwap fontSwap = new AtlasSwap.FontSwap();
		fontSwap.refFont = refFont;
		fontSwap.font = fontHD;
		swap.fonts = new List<AtlasSwap.FontSwap> { fontSwap };
		AtlasSwap.TextureSwap textureSwap = new AtlasSwap.TextureSwap();
		textureSwap.material = TexturedMaterial("mat_ui_water", "Unlit/Transparent", "ui_water");
		textureSwap.texture = HDTexture("ui_water");
		swap.textures = new List<AtlasSwap.TextureSwap> { textureSwap };
		return root;
	}

	private static Texture2D HDTexture(string name)
	{
		Texture2D texture = new Texture2D(8, 8);
		texture.name = name;
		return texture;
	}

	/// <summary>HD versions of every icon, under the folder and name AtlasSwap looks them up by.</summary>
	private static void RegisterHDIcons()
	{
		foreach (FactionData data in factions)
		{
			RegisterHDTexture("Skins/", "captain_" + data.id);
			RegisterHDTexture("Teams/", "logo_" + data.id);
			for (int i = 0; i < data.skins.Length; i += 2)
				RegisterHDTexture("Skins/", "ship_" + data.skins[i]);
		}
		foreach (string id in PowerupIds())
			RegisterHDTexture("Powerups/", "powerup_" + id);
		for (int i = 0; i < avatars.Length; i += 2)
			RegisterHDTexture("Avatars/", "avatar_" + avatars[i]);
		foreach (TreasureData data in treasures)
			RegisterHDTexture("Icons/", "treasure_" + data.id);
	}

	private static void RegisterHDTexture(string folder, string name)
	{
		Resources.Register(HDTexturePath + folder + name, () => HDTexture(name));
	}
}
