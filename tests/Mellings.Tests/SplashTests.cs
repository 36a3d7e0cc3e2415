/*
 * Reaches the splash screen by starting the game and pressing Escape, then clicks the middle of
 * its Start, Credits and Password boxes and checks the state and sound path.
 */
using System.Windows.Forms;
using Mellings;
using Xunit;

public class SplashTests
{
	// the middle of the splash screen's boxes
	const int X = 84, StartY = 211, CreditsY = 261, PasswordY = 311;

	static TestForm SplashScreen()
	{
		TestForm form = new TestForm();
		form.Start();
		form.Key(Keys.Escape);
		Assert.Equal(GameState.SplashScreen, form.Game.State);
		// One frame is painted on the splash screen before any click is given.
		form.Frame();
		return form;
	}

	[Fact]
	public void StartBeginsTheFirstLevel()
	{
		TestForm form = SplashScreen();
		form.Click(X, StartY);
		Assert.Equal(GameState.Intro, form.Game.State);
		Assert.EndsWith("level1.wav", form.Game.SoundPath);
	}

	[Fact]
	public void AClickLeavesTheCredits()
	{
		TestForm form = SplashScreen();
		form.Click(X, CreditsY);
		form.Frame();
		// With the credits shown, this click only leaves them, and it takes a second click on
		// Start to begin.
		form.Click(X, StartY);
		Assert.Equal(GameState.SplashScreen, form.Game.State);
		form.Click(X, StartY);
		Assert.Equal(GameState.Intro, form.Game.State);
	}

	[Fact]
	public void AValidPasswordStartsTheNextLevelAndAWrongOneDoesNothing()
	{
		TestForm form = SplashScreen();
		form.Click(X, PasswordY);
		// Back removes the E, so LIM is entered and rejected.
		foreach (Keys k in new[] { Keys.L, Keys.I, Keys.M, Keys.E, Keys.Back, Keys.Enter })
			form.Key(k);
		Assert.Equal(GameState.SplashScreen, form.Game.State);
		// The password box is clicked again before a second entry.
		form.Click(X, PasswordY);
		foreach (Keys k in new[] { Keys.M, Keys.E, Keys.L, Keys.O, Keys.N, Keys.Enter })
			form.Key(k);
		Assert.Equal(GameState.Intro, form.Game.State);
		Assert.EndsWith("level2.wav", form.Game.SoundPath);
	}
}
