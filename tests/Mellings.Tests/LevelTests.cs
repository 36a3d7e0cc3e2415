/*
 * Drives the game window through a TestForm helper with keys, frames and clicks, then checks the
 * game's state and sound path, and the values a level file gives a MellingLevel. Every test builds
 * a fresh TestForm first, even the two that only load level files. The timer tests start a level
 * from clock.ini and sleep 1.5 seconds before checking where the intro timer left the game.
 */
using System;
using System.Windows.Forms;
using LevelParser;
using Mellings;
using Xunit;

public class LevelTests
{
	[Fact]
	public void EnterOnTheMainMenuOpensLevelOneIntroAndAClickStartsPlay()
	{
		TestForm form = new TestForm();
		form.Key(Keys.Down);
		form.Frame();
		// the selector moves toward the second item at its speed, 3 pixels a frame
		object selector = TestForm.Field(TestForm.Field(form, typeof(Form1), "mainMenu"), null, "selector");
		// The sprite is reached through private fields looked up by name, so renaming mainMenu,
		// selector or sprite breaks this test.
		Assert.Equal(228, ((AnimatedSprite)TestForm.Field(selector, typeof(Mellings.Handlers.HSprite), "sprite")).PointLocation.Y);
		// Up returns the selection to the first item, so Enter opens level one's intro.
		form.Key(Keys.Up);
		form.Key(Keys.Enter);
		Assert.Equal(GameState.Intro, form.Game.State);
		Assert.EndsWith("level1.wav", form.Game.SoundPath);
		form.Frame();
		form.Click(400, 300);
		Assert.Equal(GameState.MidLevel, form.Game.State);
	}

	[Fact]
	public void TheIntroTimerLeavesTheSplashScreenOpenedDuringTheIntro()
	{
		TestForm form = new TestForm();
		LevelHandler game = form.Start("clock.ini");
		form.Key(Keys.Escape);
		// The sleep lets the intro timer run out; the test passes only if the timer leaves the
		// game in the splash screen.
		System.Threading.Thread.Sleep(1500);
		Assert.Equal(GameState.SplashScreen, game.State);
	}

	[Fact]
	public void TheIntroTimerStartsPlayOnTheWindowsThread()
	{
		TestForm form = new TestForm();
		Assert.NotEqual(IntPtr.Zero, form.Handle);	// the window that a player's session has
		LevelHandler game = form.Start("clock.ini");
		System.Threading.Thread.Sleep(1500);
		// The timer alone has not started play: the change to MidLevel waits until DoEvents
		// handles the window's queued messages on this thread.
		Assert.Equal(GameState.Intro, game.State);
		Application.DoEvents();
		Assert.Equal(GameState.MidLevel, game.State);
	}

	[Fact]
	public void TheSecondMenuItemStartsNothing()
	{
		TestForm form = new TestForm();
		form.Key(Keys.Down);
		form.Key(Keys.Enter);
		// A null Game means no level was started.
		Assert.Null(form.Game);
	}

	[Fact]
	public void ALevelFilesValuesReachTheLevel()
	{
		new TestForm();
		// The backslashed path is resolved by StubPath on file systems that use other separators.
		MellingLevel level = new MellingLevel("files\\Levels\\level2.ini");
		Assert.Equal(new System.Drawing.Size(1200, 500), level.LevelSize);
		Assert.Equal(240, level.LevelTime);
		Assert.Equal(10000, level.IntroDuration);
		Assert.Equal(20, level.StartMellingCount);
		Assert.Equal(5, level.MellingsToWin);
		Assert.Equal(new[] { 2, 2, 10, 3, 3, 3, 5, 2 }, new[] { level.NumDiggers, level.NumPlowers, level.NumFloaters,
			level.NumStoppers, level.NumOvaters, level.NumOcras, level.NumBuilders, level.NumExploders });
		Assert.Equal(new System.Drawing.Point(667, 468), level.ExitLocation);
		Assert.Equal(new System.Drawing.Size(80, 40), level.DropSize);
		Assert.EndsWith("level2_fg.tga", level.ForegroundPath);
		Assert.Single(level.Hazards);
		Assert.Equal(new System.Drawing.Size(60, 10), level.Hazards[0].Size);
		Assert.Single(level.OneWayAreas);
		Assert.Equal("right", level.OneWayAreas[0].AllowDirection);
		Assert.Equal(374, level.Hazards[0].Location.X);
	}

	[Fact]
	public void AMissingLevelFileFails()
	{
		new TestForm();
		// ThrowsAny passes for any exception type, so the test does not fix which one a missing
		// file raises.
		Assert.ThrowsAny<Exception>(() => new MellingLevel("files\\Levels\\nolevel.ini"));
	}
}
