/*
 * Base for passive auras on a child of a boat. Each physics step it asks the subclass whether to
 * apply; if so, it scans the chosen faction's boats within radius and passes each to
 * ApplyAreaEffectToBoat. It also shows or hides the boat's area indicator. lastLaunchedBoat is set
 * and cleared by the launch and stop notifications, and subclasses read it through IsActiveBoat.
 */
using UnityEngine;

public abstract class PassiveAreaEffect : MonoBehaviour {	
	public enum Relationship {
		Friendly,
		Enemy,
	};

	/// <summary>
	/// Chosen relative to this boat's faction, not as a fixed player.
	/// </summary>
	public Relationship applyTo;

	public float radius = 30f;
	public Color areaEffectColor = Color.white;

	protected GameObject thisBoat;
	protected FactionComponent thisFaction;
	protected Rigidbody thisRigidBody;
	protected FallDetect thisFallDetect;
	protected AreaEffectIndicator thisAreaEffectIndicator;
	protected GameObject lastLaunchedBoat;
	protected bool isShowingAreaEffect;

	/// <summary>
	/// True from this boat's launch notification until the launched-boat-stopped notification.
	/// </summary>
	protected bool IsActiveBoat {
		get { return lastLaunchedBoat == thisBoat; }
	}

	protected abstract bool ShouldShowAreaEffect();

	protected abstract bool ShouldApplyAreaEffect();

	protected virtual void Start() {
		// Cache references
		thisBoat = transform.parent.gameObject;
		thisFaction = thisBoat.GetComponent<FactionComponent>();
		thisRigidBody = thisBoat.rigidbody;
		thisFallDetect = thisBoat.GetComponent<FallDetect>();
		thisAreaEffectIndicator = thisBoat.GetComponentInChildren<AreaEffectIndicator>();
	}
	
	private void Awake() {
		// Listeners are added in Awake and removed in OnDestroy, so launches seen before Start are
		// still recorded.
		NotificationCenter.AddListener(OnBoatLaunch, NotificationType.OnBoatLaunch);
		NotificationCenter.AddListener(OnLaunchedBoatStopped, NotificationType.OnLaunchedBoatStopped);
	}
		
	private void OnDestroy() {
		NotificationCenter.RemoveListener(OnBoatLaunch, NotificationType.OnBoatLaunch);
		NotificationCenter.RemoveListener(OnLaunchedBoatStopped, NotificationType.OnLaunchedBoatStopped);
	}

	private void FixedUpdate() {
		if (ShouldApplyAreaEffect()) {
			CheckArea();
		}

		// Hide indicator when boat falls
		bool shouldShowIndicator = ShouldShowAreaEffect() && !thisFallDetect.HasTriggeredFall;
		// isShowingAreaEffect makes Show and Hide run only when the wanted state changes, not
		// every step.
		if (shouldShowIndicator && !isShowingAreaEffect) {
			isShowingAreaEffect = true;
			thisAreaEffectIndicator.Show(radius, areaEffectColor, -1f);
		} else if (!shouldShowIndicator && isShowingAreaEffect) {
			isShowingAreaEffect = false;
			thisAreaEffectIndicator.Hide();
		}
	}

	protected virtual void CheckArea() {
		BoatManager boatManager = TurnManager.instance.boatManager;

		// Get list of boats depending on faction and relationship to source of effect
		bool boatIsPlayer1 = thisFaction.playerIndex == 0;
		bool applyToFriendly = applyTo == Relationship.Friendly;
		// Player index 0 aiming at Friendly, or any other index aiming at Enemy, tests P1Boats.
		// For example, index 1 with Enemy gives false || true, so P1Boats.
		bool applyToP1Boats = (boatIsPlayer1 && applyToFriendly) || (!boatIsPlayer1 && !applyToFriendly);
		var boatsToTest = applyToP1Boats ? boatManager.P1Boats : boatManager.P2Boats;

		foreach (GameObject otherBoat in boatsToTest) {
			// Skips this boat itself and boats that are inactive in the hierarchy.
			if (otherBoat == thisBoat || !otherBoat.activeInHierarchy) {
				continue;
			}

			// Quit early if not within range
			if ((otherBoat.transform.position - thisBoat.transform.position).sqrMagnitude > radius * radius) {
				continue;
			}

			// Reached only for boats no farther than radius; squared distances are compared, so an
			// exact-radius boat counts.
			ApplyAreaEffectToBoat(otherBoat);
		}
	}

	/// <summary>
	/// The base shows a half-second indicator on the affected boat; overrides that call base keep
	/// this feedback.
	/// </summary>
	protected virtual void ApplyAreaEffectToBoat(GameObject otherBoat) {
		// Show area effect indicator on otherBoat for feedback of effect applied
		otherBoat.GetComponentInChildren<AreaEffectIndicator>().Show(11.25f, areaEffectColor, 0.5f);
	}

	public void OnBoatLaunch(Notification notify) {
		// userInfo must be the launched boat's GameObject, or the cast throws.
		lastLaunchedBoat = (GameObject)notify.userInfo;
	}

	public void OnLaunchedBoatStopped(Notification notify) {
		lastLaunchedBoat = null;
	}
}
