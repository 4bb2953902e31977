/*
 * Drives pass-and-play matches on the real scenes through GameHarness and checks the power
 * buttons, the turn they hold open and what they do to the boats. StartMatch must run first in
 * each test, because every check after it reads the match through the TurnManager.instance
 * singleton. WaitAvailable polls the HUD text until a button's Timer child appears, and Power
 * finds a live Powerup by its serialized name. TakeBackALaunch is a fixed launch sequence that the
 * two second-chance tests share.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Powers in a pass-and-play match on the real scenes: the buttons, the turn they hold, what they do to the boats.</summary>
public class PowerTests
{
	/// <summary>
	/// Prefix of each HUD power button path; names such as P1Power2 or P2Power3 are appended to it.
	/// </summary>
	const string Buttons = "GameUI/HUD/Powerups/";

	/// <summary>NEW GAME, pass and play; each player's captain and chosen power ("none" for none).</summary>
	static GameHarness StartMatch(string captain1, string power1, string captain2 = "starter", string power2 = "none")
	{
		GameHarness game = new GameHarness();
		game.Start().Start().Do("click GamesPanel/NewGame", "click NewGamePanel/TwoPlayer");
		// Player 1's captain and power pages come before player 2's, so the loop runs the same
		// four clicks once for each in that order; passing "none" clicks the no-power entry.
		foreach ((string captain, string power) in new[] { (captain1, power1), (captain2, power2) })
			game.Do("click Captains/faction_" + captain, "click FactionSelect/Confirm", "click Powers/" + power, "click PowerupSelect/Confirm");
		return game;
	}

	/// <summary>Waits until the button's timer shows, as it does while its power can be tapped.</summary>
	static void WaitAvailable(GameHarness game, string button)
	{
		// Polls at most 60 times at 0.25 seconds, about 15 seconds of game time, and stops as soon
		// as the timer shows; the assert below then fails with the whole screen if it never did.
		for (int i = 0; i < 60 && !game.Screen().Contains(Buttons + button + "/Timer"); i++) game.Do("wait 0.25");
		Assert.Contains(Buttons + button + "/Timer", game.Screen());
	}

	/// <summary>
	/// Empty button slots are skipped, and First throws if no button holds a power with this name.
	/// </summary>
	static Powerup Power(string name) { return TurnManager.instance.powerupManager.allButtons.Select(b => b.Powerup).First(p => p != null && p.SerializedName == name); }

	[Fact]
	public void ATappedPowerActsOnceHoldingTheTurnAndAddsItsScore()
	{
		using (GameHarness game = StartMatch("navy", "anchor_silver"))
		{
			// The number is the pull passed to Launch; 110 is used for an ordinary launch
			// throughout these tests.
			game.Launch(110);
			WaitAvailable(game, "P1Power2");
			Assert.Contains(Buttons + "P1Power3/Timer", game.Screen());
			Assert.DoesNotContain(Buttons + "P1Power1/Timer", game.Screen());
			// While a tappable power shows its timer, the manager keeps the turn open, so
			// turnIndex stays 0 even after the tap.
			Assert.True(TurnManager.instance.powerupManager.ShouldWaitToFinishTurn);
			game.Do("wait 2", "click " + Buttons + "P1Power2");
			Assert.Equal(0, TurnManager.instance.turnIndex);
			// Tapping P1Power2 starts the navy captain's royal_crown and makes the chosen
			// anchor_silver unavailable, so only one power acts in a turn and every timer
			// disappears.
			Assert.Equal(Powerup.Status.Activating, Power("royal_crown").status);
			Assert.Equal(Powerup.Status.Unavailable, Power("anchor_silver").status);
			Assert.DoesNotContain("/Timer", game.Screen());
			game.Do("wait 8");
			// Score 4 against the 3 reached in the untapped test below, so the tapped power added
			// 1 point, and only then does turnIndex move to 1.
			Assert.Contains("Scoreboard/P1/Score: 4\n", game.Screen());
			Assert.Equal(1, TurnManager.instance.turnIndex);
			Assert.Empty(game.Exceptions());
		}
	}

	[Fact]
	public void AnUntappedPowerLapsesAndTheTurnEnds()
	{
		using (GameHarness game = StartMatch("navy", "none"))
		{
			game.Launch(110);
			WaitAvailable(game, "P1Power2");
			// Six seconds after the timer appears, the tap window has lapsed without the power
			// being activated.
			game.Do("wait 6");
			Assert.DoesNotContain("/Timer", game.Screen());
			Assert.False(Power("royal_crown").WasActivated);
			game.Do("wait 4");
			Assert.Contains("Scoreboard/P1/Score: 3\n", game.Screen());
			Assert.Equal(1, TurnManager.instance.turnIndex);
		}
	}

	/// <summary>Both players launch into the zones, then player 1 drives a ship off the water and takes it back with the second chance.</summary>
	static void TakeBackALaunch(GameHarness game, System.Action afterPlayer2 = null)
	{
		// Player 1 launches, then player 2; the callback runs after player 2's launch, and then
		// player 1's pull of 160 is taken back with P1Power3.
		game.Launch(110);
		game.Launch(110);
		afterPlayer2?.Invoke();
		game.Do("wait 8");
		game.Launch(160);
		WaitAvailable(game, "P1Power3");
		game.Do("click " + Buttons + "P1Power3", "wait 6");
	}

	[Fact]
	public void SecondChanceTakesBackALaunchAndTheSamePlayerGoesAgain()
	{
		using (GameHarness game = StartMatch("starter", "second_chance", "starter", "giant_hull"))
		{
			GameObject first = null, giant = null;
			Vector3 resting = Vector3.zero;
			// Captures player 1's first boat and player 2's giant ship, uses giant_hull, checks
			// that the giant has no buoyancy while it acts, and records where the first boat rests
			// before the take-back.
			TakeBackALaunch(game, () =>
			{
				first = TurnManager.instance.boatManager.P1Boats[0];
				giant = TurnManager.instance.lastSpawnedBoat;
				WaitAvailable(game, "P2Power3");
				game.Do("click " + Buttons + "P2Power3", "wait 8");
				Assert.False(giant.GetComponentInChildren<FakeBuoyancy>().enabled);
				resting = first.transform.position;
			});
			// turnIndex 2 with IsRedoTurn means player 1 gets the third turn again rather than it
			// passing to player 2.
			Assert.Equal(2, TurnManager.instance.turnIndex);
			Assert.True(TurnManager.instance.IsPlayer1Turn);
			Assert.True(TurnManager.instance.IsRedoTurn);
			// Boats already resting are put back within 0.1 units, while the taken-back boat is
			// reset to within 0.1 of the origin.
			Assert.True((first.transform.position - resting).magnitude < 0.1f);
			Assert.True(TurnManager.instance.lastSpawnedBoat.transform.position.magnitude < 0.1f);
			// Placed again, the giant ship bobs on the water again.
			Assert.True(giant.GetComponentInChildren<FakeBuoyancy>().enabled);
			game.Launch(110);
			game.Do("wait 12");
			// After the repeated launch the turn advances normally to 3 and the redo flag clears.
			Assert.Equal(3, TurnManager.instance.turnIndex);
			Assert.False(TurnManager.instance.IsRedoTurn);
			Assert.Empty(game.Exceptions());
		}
	}

	[Fact]
	public void ALaunchLeftToTakeBackIsNotCarriedIntoTheNextMatch()
	{
		using (GameHarness game = StartMatch("starter", "second_chance"))
		{
			TakeBackALaunch(game);
			Assert.True(TurnManager.instance.IsRedoTurn);
			game.Do("click GameUI/Quit/QuitButton", "wait 3", "click GamesPanel/NewGame", "click NewGamePanel/TwoPlayer",
				"click FactionSelect/Confirm", "click PowerupSelect/Confirm", "click FactionSelect/Confirm", "click PowerupSelect/Confirm");
			// Quitting during a redo turn and starting a new match must leave IsRedoTurn false,
			// since it is read from the shared TurnManager.instance.
			Assert.False(TurnManager.instance.IsRedoTurn);
			Assert.Empty(game.Exceptions());
		}
	}

	[Fact]
	public void AnAreaShownAgainWhileItFadesOutStaysShown()
	{
		using (GameHarness game = StartMatch("starter", "none"))
		{
			// Polls up to 40 times at half-second steps until the match has spawned its first
			// boat.
			for (int i = 0; i < 40 && TurnManager.instance.lastSpawnedBoat == null; i++) game.Do("wait 0.5");
			AreaEffectIndicator area = TurnManager.instance.lastSpawnedBoat.GetComponentInChildren<AreaEffectIndicator>();
			area.Show(15f, Color.white, 0f);
			game.Do("wait 2");
			// Hide starts a fade; Show is called again 0.5 seconds into it, and two seconds later
			// the renderer must still be enabled rather than switched off when the fade ends.
			area.Hide();
			game.Do("wait 0.5");
			area.Show(15f, Color.white, 0f);
			game.Do("wait 2");
			Assert.True(area.areaEffectRenderer.enabled);
		}
	}

	[Fact]
	public void BlessedWatersScoresAShipOnlyWithinItsRadius()
	{
		using (GameHarness game = StartMatch("starter", "blessed_waters"))
		{
			game.Launch(110);
			game.Launch(110);
			// Waits until both of player 1's launches have produced boats.
			for (int i = 0; i < 40 && TurnManager.instance.boatManager.P1Boats.Count < 2; i++) game.Do("wait 0.5");
			GameObject resting = TurnManager.instance.boatManager.P1Boats[0];
			GameObject next = TurnManager.instance.boatManager.P1Boats[1];
			ScoreComponent score = next.GetComponent<ScoreComponent>();
			Assert.Equal(0, score.BonusScore);
			// At 11 units both ships get a bonus of 1 and at 13 the bonus is back to 0, so the
			// power's radius lies between 11 and 13.
			next.transform.position = resting.transform.position + new Vector3(11f, 0f, 0f);
			game.Do("wait 0.1");
			Assert.Equal(1, score.BonusScore);
			Assert.Equal(1, resting.GetComponent<ScoreComponent>().BonusScore);
			next.transform.position = resting.transform.position + new Vector3(13f, 0f, 0f);
			game.Do("wait 0.1");
			Assert.Equal(0, score.BonusScore);
		}
	}

	[Fact]
	public void AGhostShipStaysOnTheWaterAndOtherShipsPassThroughIt()
	{
		using (GameHarness game = StartMatch("phantoms", "none", "vikings"))
		{
			game.Launch(110);
			WaitAvailable(game, "P1Power2");
			GameObject ghost = TurnManager.instance.lastSpawnedBoat;
			// Here P1Power2 is the phantoms captain's power, which turns the just-launched ship
			// into a ghost.
			game.Do("click " + Buttons + "P1Power2", "wait 4");
			Vector3 at = ghost.transform.position;
			// The ghost has no collider, sits at the water line within 0.1 on y and keeps its
			// score of 3.
			Assert.False(ghost.collider.enabled);
			Assert.True(Mathf.Abs(at.y) < 0.1f);
			Assert.Equal(3, ghost.GetComponent<ScoreComponent>().Score);
			game.Launch(110);
			GameObject other = TurnManager.instance.lastSpawnedBoat;
			game.Do("wait 5");
			Assert.True((ghost.transform.position - at).magnitude < 0.1f);
			// Five seconds on, the ghost has not moved and the other ship has come within 7.5
			// units of it along z.
			Assert.True(Mathf.Abs(other.transform.position.z - at.z) < 7.5f, other.transform.position + " passing " + at);
			game.Do("wait 8");
			// Later the collider is back, the ghost has not fallen and its score is still 3.
			Assert.True(ghost.collider.enabled);
			Assert.False(ghost.GetComponent<FallDetect>().HasTriggeredFall, ghost.transform.position + " " + other.transform.position);
			Assert.Equal(3, ghost.GetComponent<ScoreComponent>().Score);
			Assert.Empty(game.Exceptions());
		}
	}

	[Fact]
	public void TheWarHornPullsAShipInRangeLaunchedAfterOneOutOfRange()
	{
		using (GameHarness game = StartMatch("vikings", "none"))
		{
			// Player 1: a short launch off to one side (far), one into zone 2 (near), then the horn
			// from zone 3; player 2 launches off the water beside them.
			foreach ((int move, int pull) in new[] { (-300, 52), (300, 160), (0, 96), (300, 160), (100, 106) })
				game.Launch(pull, move: move);
			WaitAvailable(game, "P1Power2");
			// Index 1 is player 1's second launch, the (0, 96) one into zone 2.
			GameObject near = TurnManager.instance.boatManager.P1Boats[1];
			Vector3 at = near.transform.position;
			game.Do("click " + Buttons + "P1Power2", "wait 8");
			// The horn must move the near ship more than 3 units; the far one is left out of
			// range, and the score ends at 7.
			Assert.True((near.transform.position - at).magnitude > 3f, at + " -> " + near.transform.position);
			Assert.Contains("Scoreboard/P1/Score: 7\n", game.Screen());
			Assert.Empty(game.Exceptions());
		}
	}
}
