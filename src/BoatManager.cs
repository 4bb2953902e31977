using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoatManager : MonoBehaviour
{
	// Loaded at runtime and has no control props (launch force/moi calculation)
	public GameObject BoatPrefab;
	// Player game boat
	public GameObject ControlsPrefab;
	// Needs an aiContext to load correctly
	public GameObject ControlsPrefabAI;

	private Transform spawnTransform;
	private bool gameStateReset = false;

	// Pooled boats (inactive). Boat id and player index must be assigned when they are activated.
	private List<GameObject>[] objectPoolBoats = new List<GameObject>[2];

	// Boats being simulated on the board
	private List<GameObject>[] boats = new List<GameObject>[2];

	// List of boats to be cleaned up at the end of a turn, after all boat interactions are called
	private List<GameObject> boatsToCleanupAtEndOfTurn = new List<GameObject>();
	// A lookup cache for all boats stopped state
	private List<StopDetect> stopDetectComps = new List<StopDetect>();
	// A lookup cache for all boat voices (misc sound effects + resulting sounds)
	private List<VoiceComponent> voiceComponents = new List<VoiceComponent>();
	// A lookup cache for all boat score data
	private List<ScoreComponent>[] scoreComps = new List<ScoreComponent>[2];

	public List<ScoreComponent>[] ScoreComponents { get { return scoreComps; } }
	public List<GameObject> P1Boats { get { return boats[0]; } }
	public List<GameObject> P2Boats { get { return boats[1]; } }

	void Awake()
	{
		spawnTransform = GameObject.FindGameObjectWithTag("Respawn").transform;

		// Init lists
		for (int i = 0; i < objectPoolBoats.Length; ++i) {
			objectPoolBoats[i] = new List<GameObject>();
		}

		for (int i = 0; i < boats.Length; ++i) {
			boats[i] = new List<GameObject>();
		}

		for (int i = 0; i < scoreComps.Length; ++i) {
			scoreComps[i] = new List<ScoreComponent>();
		}

		NotificationCenter.AddListener(OnResetGameState, NotificationType.OnResetGameState);
		NotificationCenter.AddListener(OnPostTurnFinished, NotificationType.OnPostTurnFinished);
	}

	void OnDestroy()
	{
		NotificationCenter.RemoveListener(OnResetGameState, NotificationType.OnResetGameState);
		NotificationCenter.RemoveListener(OnPostTurnFinished, NotificationType.OnPostTurnFinished);
	}

	public void PreloadBoatsForFaction(FactionSkinSelection faction, int playerIndex)
	{
		if (faction == null) {
			return;
		}

		// One spare boat per player beyond the per-turn count.
		int maxBoats = TurnManager.NUM_BOATS_PER_PLAYER + 1; // Add a cushion
		for (int i = 0; i < maxBoats; ++i) {
			AddBoatToObjectPool(faction, playerIndex);
		}
	}

	private void AddBoatToObjectPool(FactionSkinSelection faction, int playerIndex)
	{
		if (faction.faction.IsUnknownFaction) {
			return;
		}

		GameObject newBoat = (Instantiate(BoatPrefab) as GameObject);
		newBoat.SetActive(false);
		newBoat.transform.parent = transform;

		objectPoolBoats[playerIndex].Add(newBoat);

		// Set faction + id. If this is a different faction than previously cached, the old materials are
		// cleaned up / released. Important otherwise the resources held on the boats are static
		// and never removed from mem.
		FactionComponent factionComp = newBoat.GetComponent<FactionComponent>();
		// -1 for id and player marks a boat as pooled; ReturnBoatToObjectPool relies on it.
		factionComp.boatId = -1;
		factionComp.playerIndex = -1;
		factionComp.SetFaction(faction);
	}

	private GameObject GetObjectPoolBoat(int playerIndex)
	{
		List<GameObject> poolForPlayer = objectPoolBoats[playerIndex];
		// Precondition: the pool for this player is not empty; CreateBoat tops it up first.
		GameObject boat = poolForPlayer[0];

		boat.transform.parent = null;
		boat.SetActive(true);

		poolForPlayer.Remove(boat);

		return boat;
	}

	public void ReturnBoatToObjectPool(GameObject boat)
	{
		FactionComponent factionComp = boat.GetComponent<FactionComponent>();
		// playerIndex -1 marks a boat already pooled, so returning it twice is a no-op.
		if (factionComp == null || factionComp.playerIndex < 0) {
			// Not a boat or not from a pool
			return;
		}

		int playerIndex = factionComp.playerIndex;
		factionComp.boatId = -1;
		factionComp.playerIndex = -1;

		foreach (ConsumableIndicator indicator in boat.GetComponentsInChildren<ConsumableIndicator>(true)) {
			indicator.ReturnToObjectPool();
		}

		PowerupBehaviorCache powerupCache = boat.GetComponent<PowerupBehaviorCache>();
		powerupCache.ReturnedToObjectPool();

		// Reset state
		boat.rigidbody.velocity = Vector3.zero;
		boat.rigidbody.angularVelocity = Vector3.zero;
		boat.rigidbody.useGravity = false;
		boat.SetActive(false);
		boat.transform.parent = transform;

		List<GameObject> poolForPlayer = objectPoolBoats[playerIndex];
		poolForPlayer.Add(boat);
	}

	public void CleanupObjectPool()
	{
		foreach (List<GameObject> valueList in objectPoolBoats) {
			foreach (GameObject boat in valueList) {
				DestroyImmediate(boat);
			}
			valueList.Clear();
		}
	}

	public void MarkForCleanup(GameObject boat)
	{
		if (boat == null) {
			return;
		}

		// Reset momentum + gravity
		boat.rigidbody.velocity = Vector3.zero;
		boat.rigidbody.angularVelocity = Vector3.zero;
		boat.rigidbody.useGravity = false;

		// Score delta is cached before the boat is disabled, so the turn's scoring still sees it
		// until cleanup.
		ScoreComponent scoreComp = boat.GetComponent<ScoreComponent>();
		if (scoreComp != null) {
			scoreComp.CacheDelta();
		}

		// Disable the boat until cleanup
		boat.SetActive(false);

		// Release is deferred to OnPostTurnFinished so other boat interactions this turn can still
		// reach the boat.
		boatsToCleanupAtEndOfTurn.Add(boat);
	}

	private void OnPostTurnFinished(Notification notify)
	{
		CleanupMarkedBoats();
	}

	private void CleanupMarkedBoats()
	{
		if (boatsToCleanupAtEndOfTurn.Count > 0) {
			// Move to object pool
			DestroyBoats(boatsToCleanupAtEndOfTurn);
		}

		boatsToCleanupAtEndOfTurn.Clear();
	}

	public void SpawnBoat(TurnManager turnManager)
	{
		// Create boat
		GameObject boat = CreateBoat(turnManager.ActivePlayer, turnManager.ActivePlayerFaction);

		if (turnManager.isDoingReplay) {
			// Spawn placeholder controls for replay gameobject
			GameObject placeholderControls = new GameObject();
			LaunchControlsComponentReplay controlsComp = placeholderControls.AddComponent<LaunchControlsComponentReplay>();
			TurnData turn = Game.OnlineGameInstance.GetTurn(turnManager.replayTurnIndex);
			controlsComp.InitWithTurn(turn);

			placeholderControls.transform.parent = boat.transform;
			placeholderControls.transform.localPosition = Vector3.zero;
		}
		else {
			// Spawn gameobject controls
			GameObject prefab = turnManager.IsActivePlayerAI ? ControlsPrefabAI : ControlsPrefab;
			GameObject controls = (Instantiate(prefab, spawnTransform.position, spawnTransform.rotation) as GameObject);
			controls.transform.parent = boat.transform;
		}

		// Send event
		Notification note = new Notification(NotificationType.OnBoatSpawn, boat);
		NotificationCenter.PostNotification(note);
	}

	private GameObject CreateBoat(int playerIndex, FactionSkinSelection faction, int idOverride = -1)
	{
		// Add new boats if needed for increased game count
		if (objectPoolBoats[playerIndex].Count <= 0) {
			AddBoatToObjectPool(faction, playerIndex);
		}

		GameObject boat = GetObjectPoolBoat(playerIndex);
		boat.transform.position = spawnTransform.position;
		boat.transform.rotation = spawnTransform.rotation;

		boats[playerIndex].Add(boat);

		// boats are predictable, and match order on both ends on the sim, thus counting.
		FactionComponent faction_comp = boat.GetComponent<FactionComponent>();
		// Ids follow turn index plus (playerIndex + 1) * 100, e.g. player 2 on turn 5 gets 205, so
		// both ends of a game derive the same id without exchanging it; ids stay distinct only
		// while turnIndex stays under 100.
		int predBoatId = TurnManager.instance.turnIndex + (playerIndex + 1)*100;
		faction_comp.boatId = (idOverride < 0) ? predBoatId : idOverride;
		faction_comp.playerIndex = playerIndex;

		Debug.Log("Created boat with id: " + faction_comp.boatId);


		// Set boat material for faction
		faction_comp.ApplyDefaultMaterial();


		scoreComps[playerIndex].Add(boat.GetComponent<ScoreComponent>());
		stopDetectComps.Add(boat.GetComponent<StopDetect>());
		voiceComponents.Add(boat.GetComponent<VoiceComponent>());

		return boat;
	}

	public IEnumerator PeriodicCheckStopped(bool forceStop)
	{
		gameStateReset = false;
		bool turnOver = false;
		// Exits early when a reset sets gameStateReset, so OnAnchor is not posted for a board that
		// was just cleared.
		while(!turnOver && !gameStateReset) {
			bool allStopped = true;
			foreach (StopDetect stopComp in stopDetectComps) {
				// One moving boat keeps the turn open; with no boats tracked the loop ends after a
				// single frame.
				allStopped &= stopComp.IsStopped;

				// With forceStop, boats already judged stopped have leftover drift zeroed so they
				// cannot start moving again and hold the turn open.
				if (forceStop && stopComp.IsStopped) {
					stopComp.ClearVelocity();
				}
			}

			turnOver = allStopped;
			yield return null;
		}

		if (!gameStateReset) {
			// Send event for all boats stopped
			Notification note = new Notification(NotificationType.OnAnchor);
			NotificationCenter.PostNotification(note);
		}

		gameStateReset = false;
		yield return null;
	}

	public IEnumerator WaitForVoices()
	{
		// Wait for any boats still playing voices
		bool hasVoicePlaying = true;
		while(hasVoicePlaying) {
			hasVoicePlaying = false;
			foreach(VoiceComponent voiceComp in voiceComponents) {
				if (voiceComp.HasVoicePlaying) {
					hasVoicePlaying = true;
					break;
				}
			}
			yield return null;
		}
	}

	private void OnResetGameState(Notification notify)
	{
		gameStateReset = true;

		// Stop PeriodicCheck
		StopAllCoroutines();

		// Cleanup
		CleanupMarkedBoats();

		// Clear out the boats
		foreach (List<GameObject> boatList in boats) {
			// DestroyBoats skips removing from boatList itself, so it is cleared after.
			DestroyBoats(boatList);
			boatList.Clear();
		}

		// Clear out cached comps
		foreach (List<ScoreComponent> scoreList in scoreComps) {
			scoreList.Clear();
		}

		stopDetectComps.Clear();
		voiceComponents.Clear();
	}

	public void PopulateTurnData(TurnData turnData)
	{
		List <TurnData.BoatData> p1Boatdata = new List<TurnData.BoatData>();
		List <TurnData.BoatData> p2Boatdata = new List<TurnData.BoatData>();

		foreach (GameObject boat in boats[0]) {
			// The null check skips boats Unity has already destroyed; fallen boats are left out of
			// saved data.
			if (boat && IsBoatOnBoard(boat)) {
				p1Boatdata.Add(CreateBoatData(boat));
			}
		}

		foreach (GameObject boat in boats[1]) {
			if (boat && IsBoatOnBoard(boat)) {
				p2Boatdata.Add(CreateBoatData(boat));
			}
		}

		turnData.SetBoatData(p1Boatdata.ToArray(), p2Boatdata.ToArray());
	}

	private bool IsBoatOnBoard(GameObject boat)
	{
		FallDetect fallDetectComp = boat.GetComponent<FallDetect>();
		return !fallDetectComp.HasTriggeredFall;
	}

	private TurnData.BoatData CreateBoatData(GameObject boat)
	{
		// Store the local x,y and y-axis rotation of this boat relative to the spawn point
		Vector3 worldVec = boat.transform.position - spawnTransform.position;

		TurnData.BoatData boatData;
		boatData.id = GetBoatId(boat);
		// Projects the offset onto the spawn axes, so stored x,y are independent of where the
		// spawn point sits in world space.
		boatData.x = Vector3.Dot(worldVec, spawnTransform.right);
		boatData.y = Vector3.Dot(worldVec, spawnTransform.forward);
		// Rotation is stored relative to the spawn yaw, so the value can fall outside 0..360;
		// SyncBoatToServerData adds it back the same way.
		boatData.rot = boat.transform.rotation.eulerAngles.y - spawnTransform.rotation.eulerAngles.y;
		boatData.score = boat.GetComponent<ScoreComponent>().Score;

		return boatData;
	}

	public void SyncToTurnState(TurnData turnData)
	{
		SyncBoatsToTurn(turnData.p1Boats, 0);
		SyncBoatsToTurn(turnData.p2Boats, 1);
	}

	private void SyncBoatsToTurn(TurnData.BoatData[] turnBoats, int playerIndex)
	{
		FactionSkinSelection faction = (playerIndex == 0) ? Game.Faction1 : Game.Faction2;

		// Create or sync to boats from server data
		foreach(TurnData.BoatData boatData in turnBoats) {
			GameObject localBoat = GetBoatById(boatData.id);
			if (localBoat == null) {
				// A boat missing locally is created with the saved id instead of the predicted
				// one, so later lookups by id match the turn data.
				localBoat = CreateBoat(playerIndex, faction, boatData.id);
			}

			SyncBoatToServerData(localBoat, boatData);
		}
		
		// Return to the pool any boats that aren't matching the turn data
		List<GameObject> boatsToDestroy = new List<GameObject>();
		foreach(GameObject boat in boats[playerIndex]) {
			int boatId = GetBoatId(boat);
			// Boats absent from the turn data are collected first and released after the loop,
			// since DestroyBoats edits boats[playerIndex].
			if (!TurnData.HasBoatWithId(turnBoats, boatId)) {
				boatsToDestroy.Add(boat);
			}
		}

		DestroyBoats(boatsToDestroy);
	}

	private void DestroyBoats(List<GameObject> boatsToDestroy)
	{
		foreach(GameObject boat in boatsToDestroy) {
			if (boat == null) {
				continue;
			}

			// Remove from lists
			foreach(List<GameObject> boatList in boats) {
				// Skips the list being iterated, since removing from it mid-foreach would throw;
				// callers passing a boats list clear it themselves afterwards.
				if (boatList == boatsToDestroy) {
					continue;
				}

				boatList.Remove(boat);
			}

			foreach(List<ScoreComponent> scoreList in scoreComps) {
				scoreList.Remove(boat.GetComponent<ScoreComponent>());
			}

			stopDetectComps.Remove(boat.GetComponent<StopDetect>());
			voiceComponents.Remove(boat.GetComponent<VoiceComponent>());

			ReturnBoatToObjectPool(boat);
		}
	}

	private void SyncBoatToServerData(GameObject boat, TurnData.BoatData serverData)
	{
		// Ensure active
		if (!boat.activeInHierarchy) {
			boat.SetActive(true);
		}

		// Ensure id match
		int boatId = GetBoatId(boat);
		if (boatId != serverData.id) {
			Debug.LogError("Boat id mismatch when trying to sync boat to server data! " + boatId + " != " + serverData.id);
			return;
		}

		// Add server data to spawn transform to sync
		Vector3 worldPos = spawnTransform.position + (serverData.x * spawnTransform.right) + (serverData.y * spawnTransform.forward);
		boat.transform.position = worldPos;
		Vector3 worldRot = spawnTransform.rotation.eulerAngles;
		worldRot.y += serverData.rot;
		boat.transform.rotation = Quaternion.Euler(worldRot);

		// Sync current score
		boat.GetComponent<ScoreComponent>().SyncToServerData(serverData.score);

		// Reset gravity to be sure the boat is back on the board
		boat.rigidbody.velocity = Vector3.zero;
		boat.rigidbody.angularVelocity = Vector3.zero;
		// Gravity is turned back on here because pooled or marked boats have it off.
		boat.rigidbody.useGravity = true;

		bool hasTriggeredFall = boat.GetComponent<FallDetect>().HasTriggeredFall;
		if (hasTriggeredFall) {
			boat.GetComponent<FactionComponent>().ApplyDefaultMaterial();
		}

		// Send event that the boat was placed
		Notification note = new Notification(NotificationType.OnBoatPlaced, boat);
		NotificationCenter.PostNotification(note);
	}

	public int GetBoatId(GameObject boat)
	{
		if (boat == null) {
			return -1;
		}

		return boat.GetComponent<FactionComponent>().boatId;
	}

	public GameObject GetBoatById(int id)
	{
		foreach(List<GameObject> boatList in boats) {
			foreach(GameObject boat in boatList) {
				if (GetBoatId(boat) == id) {
					return boat;
				}
			}
		}

		return null;
	}

}
