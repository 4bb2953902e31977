// Start: stands in for the game level scene "testMap" (the water, score zones, spawn point, game cameras, managers, boat and controls prefabs).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game level, kept hidden by Game until a match is brought up: the water that boats rest on
/// and fall off at its edges, the score zones on it, the spawn point, the follow camera, the
/// managers (TurnManager and what it drives) with the boat and controls prefabs, and the HUD under
/// its own camera (GameLevelSceneHud.cs). Boats are launched from the spawn point at the origin
/// towards -z; the score zones lie before the far edge of the water, the deeper the more points.
/// </summary>
public static partial class GameLevelScene
{
	public const int WaterLayer = 4;
	public const int BoatLayer = 8;
	/// <summary>The boats' keels: in the project's layer collision matrix they meet the water only.</summary>
	public const int KeelLayer = 9;
	const int IgnoreRaycastLayer = 2;
	const int UILayer = 5;

	/// <summary>Boats start here, facing -z (their right is -x, the screen's right from the camera).</summary>
	static readonly Vector3 SpawnPosition = Vector3.zero;
	static readonly Quaternion SpawnRotation = Quaternion.Euler(0f, 180f, 0f);

	/// <summary>The water: its top at y 0 (where the boats sit), x from -60 to 60, z from 30 to the edge at -260.</summary>
	static readonly Vector3 WaterCenter = new Vector3(0f, -1f, -115f);
	static readonly Vector3 WaterSize = new Vector3(120f, 2f, 290f);

	/// <summary>The follow camera rests behind and above the spawn point, at FollowCamera's initial offset.</summary>
	static readonly Vector3 CameraOffset = new Vector3(0f, 52.75f, 59.5f);
	static readonly Vector3 CameraLook = new Vector3(0f, -42.75f, -59.5f);

	/// <summary>Boat hull: 4 wide, 2 high, 8 long, its pivot at the middle of its bottom.</summary>
	static readonly Vector3 HullSize = new Vector3(4f, 2f, 8f);
	static readonly Vector3 HullCenter = new Vector3(0f, 1f, 0f);

	public static void Build()
	{
		for (int layer = 0; layer < 32; layer++)
			if (layer != WaterLayer)
				Physics.IgnoreLayerCollision(KeelLayer, layer);
		Transform viewBoard = BuildWorld();
		BuildGameCamera(viewBoard);
		BuildHud();
		BuildManagers();
	}

	#region World

	/// <summary>The world objects; returns the board view pose for the follow camera.</summary>
	static Transform BuildWorld()
	{
		GameObject world = new GameObject("World");

		GameObject spawn = SceneBuilder.Child(world, "SpawnPoint");
		spawn.tag = "Respawn";
		spawn.transform.position = SpawnPosition;
		spawn.transform.rotation = SpawnRotation;

		GameObject water = SceneBuilder.Child(world, "Water");
		water.tag = "WaterVolume";
		water.layer = WaterLayer;
		water.transform.position = WaterCenter;
		SceneBuilder.Add<BoxCollider>(water, c => c.size = WaterSize);
		Look(water, "water");

		GameObject zones = SceneBuilder.Child(world, "ScoreZones");
		ScoreZone(zones, 1, -140f, -180f);
		ScoreZone(zones, 2, -180f, -210f);
		ScoreZone(zones, 3, -210f, -235f);
		ScoreZone(zones, 4, -235f, -255f);

		GameObject fireLine = SceneBuilder.Child(world, "FireCenterLine");
		fireLine.transform.position = SpawnPosition + new Vector3(0f, 0.1f, 0f);
		Look(fireLine, "fire_center_line");
		fireLine.AddComponent<ControlFireCenterIndicator>();

		GameObject viewBoard = SceneBuilder.Child(world, "ViewBoard");
		viewBoard.transform.position = new Vector3(0f, 180f, -60f);
		viewBoard.transform.rotation = Quaternion.LookRotation(new Vector3(0f, -180f, -140f));

		SceneBuilder.Add<SeagullSpawn>(SceneBuilder.Child(world, "Seagulls"), s => s.prefab = SeagullPrefab());
		return viewBoard.transform;
	}

	/// <summary>A trigger box over the water's width from near (the line a boat must pass wholly) to far.</summary>
	static void ScoreZone(GameObject parent, int value, float nearZ, float farZ)
	{
		GameObject zone = SceneBuilder.Child(parent, "Zone" + value);
		zone.transform.position = new Vector3(0f, 1.5f, (nearZ + farZ) * 0.5f);
		SceneBuilder.Add<BoxCollider>(zone, c => { c.size = new Vector3(WaterSize.x, 5f, nearZ - farZ); c.isTrigger = true; });
		SceneBuilder.Add<ScoreVolume>(zone, v => v.scoreValue = value);
		Look(zone, "score_zone_" + value);
	}

	static GameObject SeagullPrefab()
	{
		return Engine.Prefab(() =>
		{
			GameObject flock = new GameObject("SeagullFlock");
			Look(flock, "seagulls");
			AnimationClip flap = AnimationClip.Create("flap", 1f, WrapMode.Loop);
			SceneBuilder.Add<Animation>(flock, a => { a.clip = flap; a.AddClip(flap, flap.name); });
			return flock;
		});
	}

	/// <summary>A renderer with its own placeholder material, for what the game draws in the world.</summary>
	static Renderer Look(GameObject go, string materialName)
	{
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = PlainMaterial(materialName);
		return renderer;
	}

	static Material PlainMaterial(string name)
	{
		Material material = new Material(Shader.Find("Unlit/Transparent"));
		material.name = name;
		return material;
	}

	#endregion

	#region Game camera

	/// <summary>
	/// The main camera (tagged MainCamera, which the launch controls and the tutorial use) with
	/// FollowCamera, registered with Game as a game camera. FollowCamera is added first so it starts
	/// (taking its resting pose) on the level's first frame, before RegisterGameCamera hides it.
	/// </summary>
	static void BuildGameCamera(Transform viewBoard)
	{
		GameObject cameraObject = new GameObject("GameCamera");
		cameraObject.tag = "MainCamera";
		cameraObject.transform.position = SpawnPosition + CameraOffset;
		cameraObject.transform.rotation = Quaternion.LookRotation(CameraLook);
		SceneBuilder.Add<Camera>(cameraObject, c => { c.fieldOfView = 60f; c.farClipPlane = 1000f; c.cullingMask = ~(1 << UILayer); });
		FollowCamera follow = cameraObject.AddComponent<FollowCamera>();
		follow.viewBoardTransform = viewBoard;
		cameraObject.AddComponent<RegisterGameCamera>();
	}

	#endregion

	#region Managers

	/// <summary>
	/// PowerupManager wakes before TurnManager: both listen to OnStartGame, and TurnManager's
	/// handler starts the first turn at once, whose OnTurnStarted needs the turn manager that
	/// PowerupManager takes in its own OnStartGame.
	/// </summary>
	static void BuildManagers()
	{
		GameObject managers = new GameObject("GameManagers");

		PowerupManager powerupManager = SceneBuilder.Child<PowerupManager>(managers, "PowerupManager");
		WirePowerupManager(powerupManager);

		ScoreManager scoreManager = SceneBuilder.Child<ScoreManager>(managers, "ScoreManager");

		BoatManager boatManager = SceneBuilder.Child<BoatManager>(managers, "BoatManager");
		boatManager.BoatPrefab = BoatPrefab();
		boatManager.ControlsPrefab = ControlsPrefab();
		boatManager.ControlsPrefabAI = ControlsPrefabAI();

		TurnManager turnManager = SceneBuilder.Child<TurnManager>(managers, "TurnManager");
		turnManager.boatManager = boatManager;
		turnManager.scoreManager = scoreManager;
		turnManager.powerupManager = powerupManager;
		WireReplayBanner(turnManager.gameObject);

		ShipDeltaScore delta = BuildShipDeltaScore(managers);
		ObjectPool pool = SceneBuilder.Child<ObjectPool>(managers, "ObjectPool");
		pool.poolDefinitions = new List<ObjectPool.PooledObjDef>();
		foreach (GameObject number in delta.positivePrefabs.Concat(delta.negativePrefabs))
			pool.poolDefinitions.Add(new ObjectPool.PooledObjDef { prefab = number, startingNum = TurnManager.NUM_BOATS_PER_PLAYER * 2 });
		SceneBuilder.Child<AutoDestroyChildren>(managers, "AutoDestroyChildren");

		GameObject music = SceneBuilder.Child(managers, "GameMusic");
		SceneBuilder.Add<AudioSource>(music, a => { a.loop = true; a.playOnAwake = false; });
		SceneBuilder.Add<GameMusic>(music, m => { m.gameMusic = SceneBuilder.Clip("music_game", 120f); m.tutorialMusic = SceneBuilder.Clip("music_tutorial", 120f); });
	}

	/// <summary>The floating +N / -N numbers over a boat whose score changes, which the ObjectPool keeps ready.</summary>
	static ShipDeltaScore BuildShipDeltaScore(GameObject parent)
	{
		ShipDeltaScore delta = SceneBuilder.Child<ShipDeltaScore>(parent, "ShipDeltaScore");
		delta.animPositive = AnimationClip.Create("delta_positive", 1.5f);
		delta.animNegative = AnimationClip.Create("delta_negative", 1.5f);
		delta.soundPositive = SceneBuilder.Clip("score_up", 0.5f);
		delta.soundNegative = SceneBuilder.Clip("score_down", 0.5f);
		delta.worldSpaceOffset = new Vector3(0f, 6f, 0f);
		for (int i = 1; i <= 4; i++)
			delta.positivePrefabs.Add(NumberPrefab("ScorePlus" + i));
		delta.negativePrefabs.Add(NumberPrefab("ScoreZero"));
		for (int i = 1; i <= 4; i++)
			delta.negativePrefabs.Add(NumberPrefab("ScoreMinus" + i));
		return delta;
	}

	static GameObject NumberPrefab(string name)
	{
		return Engine.Prefab(() =>
		{
			GameObject number = new GameObject(name);
			number.AddComponent<Animation>();
			Look(SceneBuilder.Child(number, "Digits"), name.ToLowerInvariant());
			return number;
		});
	}

	#endregion

	#region Boat

	/// <summary>
	/// The boat that BoatManager pools per faction: body and hull box on the root (layer 8, water
	/// layer 4 below it for FallDetect's trace), with every boat component; FakeBuoyancy tilts the
	/// Hull child (it sets its object's rotation each step, so it must not sit on the root, whose
	/// heading the launch sets), the faction's mesh goes under Hull/Mesh. Gravity is off until a
	/// launch (LaunchControlsComponent turns it on), so a spawned boat rests at the spawn point.
	/// The Keel child (layer 9, which meets the water only) keeps a boat on the water while its hull
	/// box is off: BehaviorInvis disables the hull so other boats pass through the ghost ship.
	/// </summary>
	static GameObject BoatPrefab()
	{
		return Engine.Prefab(() =>
		{
			GameObject boat = new GameObject("Boat");
			Rigidbody body = SceneBuilder.Add<Rigidbody>(boat, b => { b.mass = 1f; b.drag = 1f; b.angularDrag = 2f; b.useGravity = false; });
			SceneBuilder.Add<BoxCollider>(boat, c => { c.center = HullCenter; c.size = HullSize; });
			boat.AddComponent<AudioSource>();

			GameObject hull = SceneBuilder.Child(boat, "Hull");
			GameObject mesh = SceneBuilder.Child(hull, "Mesh");
			GameObject trace = SceneBuilder.Child(boat, "Trace");
			trace.transform.localPosition = HullCenter;

			SceneBuilder.Add<FactionComponent>(boat, f => f.meshParent = mesh.transform);
			FallDetect fall = SceneBuilder.Add<FallDetect>(boat, f =>
			{
				f.traceParent = trace.transform;
				f.traceLayers = 1 << WaterLayer;
				f.fallSound = SceneBuilder.Clip("boat_fall", 1.5f);
				f.fadeOutMaterial = PlainMaterial("boat_fade");
			});
			boat.AddComponent<ScoreComponent>();
			SceneBuilder.Add<StopDetect>(boat, s => s.fallDetect = fall);
			SceneBuilder.Add<CollisionDetect>(boat, c =>
			{
				c.collideSound = SceneBuilder.Clip("boat_collide", 0.5f);
				c.collideSoundHeavy = SceneBuilder.Clip("boat_collide_heavy", 0.8f);
				c.collideSoundHeavyExtra = SceneBuilder.Clip("boat_collide_heavy_extra", 0.8f);
			});
			boat.AddComponent<VoiceComponent>();
			SceneBuilder.Add<LaunchBoatVoice>(boat, v => v.LaunchSound = SceneBuilder.Clip("boat_launch", 0.8f));
			boat.AddComponent<ForceComponent>();
			boat.AddComponent<KillZ>();
			boat.AddComponent<PowerupBehaviorCache>();

			SceneBuilder.Add<FakeBuoyancy>(hull, b =>
			{
				b.theRigidBody = body;
				b.fallDetect = fall;
				b.buoyancyPoints = new List<Vector3> { new Vector3(1.5f, 0f, 3f), new Vector3(-1.5f, 0f, 3f), new Vector3(1.5f, 0f, -3f), new Vector3(-1.5f, 0f, -3f) };
				b.maxSpringDist = 0.5f;
				b.waveAmplitude = 0.15f;
				b.waveAmplitudeOffEdge = 0.5f;
			});

			GameObject wake = SceneBuilder.Child(boat, "Wake");
			SceneBuilder.Add<ParticleSystem>(wake, p => { p.loop = true; p.playOnAwake = true; });
			SceneBuilder.Add<ParticleRateBySpeed>(wake, p => { p.baseRigidBody = body; p.maxRate = 20f; p.maxSpeed = 100f; p.minSize = 1f; p.maxSize = 3f; });

			GameObject area = SceneBuilder.Child(boat, "AreaEffect");
			Renderer ring = Look(SceneBuilder.Child(area, "Ring"), "area_effect");
			SceneBuilder.Add<AreaEffectIndicator>(area, a => a.areaEffectRenderer = ring);

			Utility.SetLayerRecursively(boat, BoatLayer);
			GameObject keel = SceneBuilder.Child(boat, "Keel");
			keel.layer = KeelLayer;
			SceneBuilder.Add<BoxCollider>(keel, c => { c.center = new Vector3(0f, 0.25f, 0f); c.size = new Vector3(HullSize.x, 0.5f, HullSize.z); });
			return boat;
		});
	}

	#endregion

	#region Controls

	/// <summary>
	/// The player's controls, put under the boat at its spawn: the slingshot launcher with its fire
	/// and place modes on the root (they move their parent, the boat), the touch area (a trigger with
	/// its own kinematic body, so it neither joins the boat's hull nor rests on the water), the
	/// trajectory and the move arrows. A touch on the touch area pulls the boat back (fire mode); a
	/// touch elsewhere slides it sideways (place mode). Releasing a pull of 3 or more units held for a
	/// quarter second launches the boat forward with 50 to 300 (a pull of 0 to 20 units).
	/// </summary>
	static GameObject ControlsPrefab()
	{
		return Engine.Prefab(() =>
		{
			GameObject controls = new GameObject("Controls");
			LaunchBoatControlsSlingshot slingshot = controls.AddComponent<LaunchBoatControlsSlingshot>();
			ControlModeFire fire = controls.AddComponent<ControlModeFire>();
			ControlModePlace place = controls.AddComponent<ControlModePlace>();

			GameObject touch = SceneBuilder.Child(controls, "TouchArea");
			touch.layer = IgnoreRaycastLayer;
			SceneBuilder.Add<Rigidbody>(touch, b => { b.isKinematic = true; b.useGravity = false; });
			BoxCollider touchBox = SceneBuilder.Add<BoxCollider>(touch, c => { c.center = HullCenter; c.size = new Vector3(10f, 4f, 14f); c.isTrigger = true; });

			GameObject trajectory = SceneBuilder.Child(controls, "Trajectory");
			trajectory.transform.localScale = new Vector3(25f, 1f, 1f);
			trajectory.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
			Look(trajectory, "trajectory");

			GameObject arrows = SceneBuilder.Child(controls, "Arrows");
			Renderer arrowsRenderer = Look(arrows, "move_arrows");

			slingshot.fireMode = fire;
			slingshot.placeMode = place;
			slingshot.touchCollider = touchBox;

			fire.trajectory = trajectory.transform;
			fire.timingRegions = new List<ControlModeFire.TimingRegion>
			{
				Timing(0.1f, Color.green, 0f),
				Timing(0.5f, Color.yellow, 0.25f),
				Timing(1f, Color.red, 0.75f),
			};

			place.arrowsParent = arrows.transform;
			place.arrowsRenderer = arrowsRenderer;
			return controls;
		});
	}

	/// <summary>A band of the launch timing meter: below alpha it is this colour and pushes sideways this much.</summary>
	static ControlModeFire.TimingRegion Timing(float alpha, Color color, float forceRight)
	{
		ControlModeFire.TimingRegion region = new ControlModeFire.TimingRegion();
		region.alpha = alpha;
		region.color = color;
		region.forceRight = forceRight;
		return region;
	}

	/// <summary>The computer's controls: LaunchControlsComponentAI places, pulls back and launches on its own.</summary>
	static GameObject ControlsPrefabAI()
	{
		return Engine.Prefab(() =>
		{
			GameObject controls = new GameObject("ControlsAI");
			controls.AddComponent<LaunchControlsComponentAI>();
			return controls;
		});
	}

	#endregion
}
