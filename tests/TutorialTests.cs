using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>The tutorial match on the real scenes: intro, the move, launch and power steps, and No.</summary>
public class TutorialTests
{
	const string Banner = "GameUI/Tutorial/StatusBanner/Label: ";
	const string TryAgain = Banner + "Try Again!";
	const string PowerStep = Banner + "After stopping, your active power is available";

	/// <summary>START, then the intro camera runs until the question is asked.</summary>
	static void PlayIntro(GameHarness game)
	{
		Assert.Contains("GameUI/Tutorial/StartButton/Label: START", game.Screen());
		game.Do("click StartButton", "wait 6");
		Assert.Contains(@"!\n\nWould you like to learn how to play?", game.Screen());
	}

	/// <summary>Yes, then the move step by dragging sideways, up to the launch step.</summary>
	static void ReachLaunchStep(GameHarness game)
	{
		PlayIntro(game);
		game.Do("click YesNoButtons/Yes", "wait 2");
		Assert.Contains(Banner + "Well then let's get you started with the basics.", game.Screen());
		Assert.Contains("GameUI/Tutorial/Prompts/MovePrompt", game.Screen());
		game.Do("drag 300 200 600 200", "wait 4");
		Assert.Contains(Banner + "To launch, pull the ship back and let go when the two moving circles meet.", game.Screen());
	}

	/// <summary>Waits up to the given seconds for a text on screen, looking every step seconds.</summary>
	static bool WaitFor(GameHarness game, string text, int seconds, float step = 1f)
	{
		for (float t = 0; t < seconds && !game.Screen().Contains(text); t += step) game.Do(string.Format(CultureInfo.InvariantCulture, "wait {0}", step));
		return game.Screen().Contains(text);
	}

	[Fact]
	public void TheFirstStartTeachesMoveLaunchAndPowerAndRedoesAMissedLaunch()
	{
		using (GameHarness game = new GameHarness())
		{
			ReachLaunchStep(game.Start());
			game.Launch(160);
			Assert.True(WaitFor(game, TryAgain, 15));
			Assert.Equal(0, TurnManager.instance.turnIndex);

			game.Launch(110);
			Assert.True(WaitFor(game, PowerStep, 20, 0.1f));
			Assert.DoesNotContain(TryAgain, game.Screen());
			// Pressed at once, before the step's own pause: the game goes on unpaused.
			game.Do("click P1Power2", "wait 2");
			Assert.Contains(Banner + "Nice! Your ship is anchored in place!", game.Screen());
			Assert.False(Game.Paused);
			game.Do("click NextButton", "wait 2");
			Assert.Contains(Banner + "Both your score and your opponent's score are displayed at the top.", game.Screen());
			game.Do("click NextButton", "wait 2");
			Assert.Contains(Banner + "That's it!", game.Screen());
			game.Do("click NextButton", "wait 2");
			Assert.Contains("MainMenu/ProfilePanel/Heading: PROFILE", game.Screen());
			Assert.DoesNotContain("GameUI/", game.Screen());
			Assert.Contains(game.Log, l => l.Contains("tutorial_launch_finish {num_tries=2"));
			Assert.Empty(game.Exceptions());
		}
	}

	[Fact]
	public void ALaunchStoppingShortIsRedoneAndOneScoringOneIsKept()
	{
		using (GameHarness game = new GameHarness())
		{
			ReachLaunchStep(game.Start());
			game.Launch(52);
			GameObject boat = TurnManager.instance.lastSpawnedBoat;
			for (int i = 0; i < 40 && !boat.GetComponent<StopDetect>().HasStoppedSinceLaunch; i++) game.Do("wait 0.25");
			// It stops on the water, short of the zones.
			Assert.False(boat.GetComponent<FallDetect>().HasTriggeredFall);
			Assert.Equal(0, boat.GetComponent<ScoreComponent>().Score);
			Assert.True(WaitFor(game, TryAgain, 15));
			Assert.Equal(0, TurnManager.instance.turnIndex);

			game.Launch(60);
			Assert.True(WaitFor(game, PowerStep, 20));
			Assert.Equal(1, TurnManager.instance.lastSpawnedBoat.GetComponent<ScoreComponent>().Score);
			// The turn ends once the power is used: it counts and is not played again.
			game.Do("click P1Power2", "wait 3");
			Assert.DoesNotContain(TryAgain, game.Screen());
			Assert.Contains("GameUI/HUD/Scoreboard/P1/Score: 1\n", game.Screen());
			Assert.Equal(1, TurnManager.instance.turnIndex);
			Assert.Empty(game.Exceptions());
		}
	}

	[Fact]
	public void NoFromTheNewGameTabReturnsToTheMenuWithTheGameReadyForPlay()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Start().Start().Do("click GamesPanel/NewGame", "click NewGamePanel/Tutorial", "wait 1");
			PlayIntro(game);
			game.Do("click YesNoButtons/No", "wait 2");
			string screen = game.Screen();
			Assert.Contains("MainMenu/ProfilePanel/Heading: PROFILE", screen);
			Assert.DoesNotContain("GameUI/", screen);
			Assert.False(Game.GameVisible);
			// The next match needs its controls and camera back.
			Assert.False(Game.Paused);
			Assert.True(Game.MainGameCamera.enabled);
			Assert.Contains(game.Log, l => l.Contains("tutorial_start {click_yes=False}"));
			Assert.Empty(game.Exceptions());
		}
	}

	[Fact]
	public void QuittingAtTheStartPromptLeavesTheNextMatchPlayable()
	{
		using (GameHarness game = new GameHarness())
		{
			Assert.Contains("GameUI/Tutorial/StartButton/Label: START", game.Start().Screen());
			game.Do("key Escape", "wait 2", "click Tabs/Games", "click GamesPanel/NewGame", "click NewGamePanel/SinglePlayer", "click FactionSelect/Confirm", "click PowerupSelect/Confirm");
			game.Launch(110);
			// The launch takes, then the computer plays its turn.
			for (int i = 0; i < 60 && TurnManager.instance.turnIndex < 2; i++) game.Do("wait 1");
			Assert.Equal(2, TurnManager.instance.turnIndex);
			Assert.Empty(game.Exceptions());
		}
	}
}
