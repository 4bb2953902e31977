// Start: the powerups list (prefabs/powerups) with a definition and behaviour for each power, and the prefabs the behaviours use.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The powerups: each is an object named by its id (PowerupsList.GetPowerupByName looks it up by
/// object name) carrying its PowerupDefinition and the behaviour the definition points at. The
/// factions and consumables refer to these same definitions.
/// </summary>
public static partial class GameResources
{
	// Every powerup id (the HD icons are registered by these; BuildPowerups checks the list).
	private static readonly string[] powerupIds = {
		"anchor_bronze", "broadside", "royal_crown", "war_horn", "ghost_ship",
		"anchor_silver", "queens_breath", "second_chance", "giant_hull",
		"lucky_coin", "undertow", "anchor_chain", "iron_hull", "sea_fog", "spyglass", "blessed_waters",
	};

	private static IEnumerable<string> PowerupIds()
	{
		return powerupIds;
	}

	private static GameObject BuildPowerups()
	{
		GameObject root = new GameObject("powerups");
		PowerupsList powerups = root.AddComponent<PowerupsList>();
		List<PowerupDefinition> list = powerups.list;

		ConsumableIndicator indicator = IndicatorPrefab();
		GameObject splash = ParticlesPrefab("ParticlesPowerupSplash", 1f);

		// Powers used on your ship once it has stopped after its launch.
		list.Add(Define<BehaviorAnchor>(root, "anchor_bronze", "Bronze Anchor",
			"Drop anchor: your stopped ship holds its place through your rival's next turn.", 1,
			b => { Modifier(b, indicator, splash); b.drag = 3f; b.angularDrag = 3f; }));
		list.Add(Define<BehaviorCannon>(root, "broadside", "Broadside",
			"Fire the cannons: enemy ships near your stopped ship are blasted away.", 0,
			b =>
			{
				Modifier(b, indicator, splash);
				b.particlePrefab = ParticlesPrefab("ParticlesCannonBlast", 0.5f);
				b.particleFireRotations = new List<Vector3> { new Vector3(0f, 90f, 0f), new Vector3(0f, -90f, 0f) };
				b.spawnOffset = new Vector3(0f, 1f, 0f);
			}));
		list.Add(Define<BehaviorAddScore>(root, "royal_crown", "Royal Crown",
			"Crown your stopped ship: it scores one extra point for the rest of the round.", -1,
			b => { Modifier(b, indicator, splash); b.prefabToAttach = CrownPrefab(); b.scoreToAdd = 1; }));
		list.Add(Define<BehaviorAreaPull>(root, "war_horn", "War Horn",
			"Sound the horn: your other ships nearby rally toward your stopped ship.", 0,
			b => { Modifier(b, indicator, splash); }));
		list.Add(Define<BehaviorInvis>(root, "ghost_ship", "Ghost Ship",
			"Your stopped ship turns to mist: other ships pass right through it until your next turn.", 1,
			b =>
			{
				Modifier(b, indicator, splash);
				b.matSwap = TexturedMaterial("mat_ghost_ship", "Transparent/Diffuse", null);
				b.fadeAlpha = 0.35f;
			}));
		list.Add(Define<BehaviorAnchor>(root, "anchor_silver", "Silver Anchor",
			"Drop a heavy anchor: your stopped ship holds fast for two more turns.", 2,
			b => { Modifier(b, indicator, splash); b.drag = 5f; b.angularDrag = 5f; }));
		list.Add(Define<BehaviorForce>(root, "queens_breath", "Queen's Breath",
			"A royal gust of wind pushes your stopped ship further out.", 0,
			b => { Modifier(b, indicator, splash); b.forceMode = ForceMode.Force; b.force = 15f; b.forceTime = 1f; b.useWorldForward = true; }));
		list.Add(Define<BehaviorShipScale>(root, "giant_hull", "Giant Hull",
			"Your stopped ship grows to twice its size and weight for the rest of the round.", -1,
			b => { Modifier(b, indicator, splash); b.scale = 2f; b.scaleTime = 0.5f; b.mass = 2f; }));

		// Redo: offered once the launched ship has stopped or fallen.
		PowerupDefinition redo = Define<BehaviorRedo>(root, "second_chance", "Second Chance",
			"Take back your last launch and launch that ship again.", 0,
			b => { b.indicatorPrefab = indicator; });
		redo.requiresStopOrFall = true;
		redo.requiresStayStopped = false;
		redo.requiresBoatOnWater = false;
		list.Add(redo);

		// Passive powers: applied to each of the owner's ships as it is spawned or placed.
		list.Add(Passive<BehaviorCoinBoost>(root, "lucky_coin", "Lucky Coin",
			"The crew sails with a lucky coin in the ship's purse.",
			b => { b.boostAmount = 2f; }));
		list.Add(Passive<BehaviorAttachComponent>(root, "undertow", "Undertow",
			"Your moving ship drags nearby enemy ships along in its wake.",
			b => { b.prefabToAttach = AreaPrefab<PassiveAreaPull>("AreaUndertow", PassiveAreaEffect.Relationship.Enemy, 15f, new Color(0.2f, 0.4f, 1f, 0.5f), a => { a.forceInner = 0f; a.forceOuter = 1f; }); }));
		list.Add(Passive<BehaviorAttachComponent>(root, "anchor_chain", "Anchor Chain",
			"Your ships near one of your anchored ships hold fast too.",
			b => { b.prefabToAttach = AreaPrefab<PassiveAreaAnchor>("AreaAnchorChain", PassiveAreaEffect.Relationship.Friendly, 15f, new Color(0.7f, 0.7f, 0.7f, 0.5f), a => { a.drag = 2.5f; a.angularDrag = 2.5f; }); }));
		list.Add(Passive<BehaviorMass>(root, "iron_hull", "Iron Hull",
			"Heavier ships: they hit harder and are harder to push.",
			b => { b.mass = 2f; b.particlesCollide = ParticlesPrefab("ParticlesIronHullHit", 0.5f); b.soundCollide = SceneBuilder.Clip("sfx_iron_hull_hit", 0.5f); }));
		list.Add(Passive<BehaviorAttachComponent>(root, "sea_fog", "Sea Fog",
			"Enemy ships launched near one of your ghost ships are slowed down.",
			b => { b.prefabToAttach = AreaPrefab<PassiveAreaSlow>("AreaSeaFog", PassiveAreaEffect.Relationship.Enemy, 15f, new Color(0.6f, 1f, 0.6f, 0.5f), a => { a.forceInner = 1f; a.forceOuter = 0f; }); }));
		list.Add(Passive<BehaviorAimIndicator>(root, "spyglass", "Spyglass",
			"A longer aiming line for every launch.",
			b => { b.trajectoryScaleMin = 50f; b.trajectoryScaleMax = 100f; }));
		list.Add(Passive<BehaviorAttachComponent>(root, "blessed_waters", "Blessed Waters",
			"Your ships near one of your resting ships score one extra point.",
			b => { b.prefabToAttach = AreaPrefab<PassiveAreaAddScore>("AreaBlessedWaters", PassiveAreaEffect.Relationship.Friendly, 12f, new Color(1f, 0.85f, 0.2f, 0.5f), a => { a.scoreToAdd = 1; }); }));

		foreach (PowerupDefinition power in list)
			if (Array.IndexOf(powerupIds, power.name) < 0)
				Debug.LogError("GameResources: powerup " + power.name + " is missing from powerupIds");
		return root;
	}

	/// <summary>
	/// A power the player triggers. maxTurnsActive: 0 ends it with the turn it was used in, 1 after
	/// the rival's next turn, -1 lasts the round.
	/// </summary>
	private static PowerupDefinition Define<T>(GameObject root, string id, string name, string description, int maxTurnsActive, Action<T> setup) where T : PowerupBehavior
	{
		GameObject go = SceneBuilder.Child(root, id);
		T behavior = go.AddComponent<T>();
		setup(behavior);
		PowerupDefinition power = go.AddComponent<PowerupDefinition>();
		power.displayName = name;
		power.description = description;
		power.icon = SceneBuilder.Texture("powerup_" + id);
		power.activateSound = SceneBuilder.Clip("sfx_powerup_" + id, 0.5f);
		power.behavior = behavior;
		power.maxTurnsActive = maxTurnsActive;
		return power;
	}

	private static PowerupDefinition Passive<T>(GameObject root, string id, string name, string description, Action<T> setup) where T : BehaviorPassive
	{
		PowerupDefinition power = Define<T>(root, id, name, description, -1, setup);
		power.passive = true;
		power.requiresLaunch = false;
		power.requiresStayStopped = false;
		power.requiresBoatOnWater = false;
		return power;
	}

	private static void Modifier(BehaviorBoatModifier behavior, ConsumableIndicator indicator, GameObject particles)
	{
		behavior.indicatorPrefab = indicator;
		behavior.particlesApply = particles;
		behavior.applyImpulseWithParticles = true;
	}

	// ---- prefabs the behaviours use ----

	/// <summary>
	/// The marker over a ship with an active power (fetched from the object pool by name): the
	/// power's icon on a quad, with spawn, idle and exit animations.
	/// </summary>
	private static ConsumableIndicator IndicatorPrefab()
	{
		GameObject prefab = Engine.Prefab(() =>
		{
			GameObject go = new GameObject("ConsumableIndicator");
			Animation animation = go.AddComponent<Animation>();
			animation.playAutomatically = false;
			AnimationClip spawn = AnimationClip.Create("indicator_spawn", 0.5f, WrapMode.Once);
			AnimationClip idle = AnimationClip.Create("indicator_idle", 1f, WrapMode.Loop);
			AnimationClip exit = AnimationClip.Create("indicator_exit", 0.5f, WrapMode.Once);
			animation.AddClip(spawn, spawn.name);
			animation.AddClip(idle, idle.name);
			animation.AddClip(exit, exit.name);

			GameObject mesh = SceneBuilder.Child(go, "Icon");
			mesh.transform.localPosition = new Vector3(0f, 4f, 0f);
			MeshRenderer renderer = mesh.AddComponent<MeshRenderer>();
			renderer.sharedMaterial = TexturedMaterial("mat_consumable_indicator", "Unlit/Transparent", null);

			ConsumableIndicator indicator = go.AddComponent<ConsumableIndicator>();
			indicator.meshRenderer = renderer;
			indicator.animSpawn = spawn;
			indicator.animIdle = idle;
			indicator.animExit = exit;
			return go;
		});
		return prefab.GetComponent<ConsumableIndicator>();
	}

	/// <summary>A one-shot effect that plays for its duration and then removes itself.</summary>
	private static GameObject ParticlesPrefab(string name, float seconds)
	{
		return Engine.Prefab(() =>
		{
			GameObject go = new GameObject(name);
			ParticleSystem particles = go.AddComponent<ParticleSystem>();
			particles.loop = false;
			particles.duration = seconds;
			particles.startLifetime = seconds;
			particles.emissionRate = 20f;
			particles.playOnAwake = true;
			go.AddComponent<AutoDestroyParticles>();
			return go;
		});
	}

	/// <summary>
	/// The crown over a ship with the bonus point: a spinning mesh. Its first MonoBehaviour
	/// (AnimationSpeed) is the type BehaviorAddScore finds an attached crown by.
	/// </summary>
	private static GameObject CrownPrefab()
	{
		return Engine.Prefab(() =>
		{
			GameObject go = new GameObject("RoyalCrown");
			MeshRenderer renderer = go.AddComponent<MeshRenderer>();
			renderer.sharedMaterial = TexturedMaterial("mat_royal_crown", "Diffuse", "tex_royal_crown");
			Animation animation = go.AddComponent<Animation>();
			AnimationClip spin = AnimationClip.Create("crown_spin", 2f, WrapMode.Loop);
			animation.AddClip(spin, spin.name);
			animation.clip = spin;
			animation.playAutomatically = true;
			go.AddComponent<AnimationSpeed>().speed = 1f;
			return go;
		});
	}

	/// <summary>The area effect a passive power attaches to each of the owner's ships.</summary>
	private static GameObject AreaPrefab<T>(string name, PassiveAreaEffect.Relationship applyTo, float radius, Color color, Action<T> setup) where T : PassiveAreaEffect
	{
		return Engine.Prefab(() =>
		{
			GameObject go = new GameObject(name);
			T effect = go.AddComponent<T>();
			effect.applyTo = applyTo;
			effect.radius = radius;
			effect.areaEffectColor = color;
			setup(effect);
			return go;
		});
	}
}
