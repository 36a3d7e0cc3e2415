/*
 * Drives a TestForm through keys, clicks and painted frames on test levels loaded from data ini
 * files, then checks the LevelHandler's state and sound path, mellings found through the
 * ModelManager singleton and ground through the CollisionDetector singleton. Each test builds a
 * fresh form: Start presses Enter and loads the level, and Q then leaves the intro. Walkers are
 * placed directly with form.Walker instead of waiting for the level to release them. FramesUntil
 * bounds waits in real seconds, so a slow machine can fail a wait that needs many frames.
 */
using System.Drawing;
using System.Windows.Forms;
using Mellings;
using Microsoft.DirectX;
using Xunit;

public class PlayTests
{
	// the test levels' menu bar: the bomb, digger and stopper buttons
	const int BombX = 30, DigX = 90, StopX = 150, ButtonY = 550;

	[Fact]
	public void ADroppedWalkerReachesTheExitAndTheWinLeadsToTheNextLevel()
	{
		TestForm form = new TestForm();
		LevelHandler game = form.Start("exit.ini");
		// Q leaves the intro; the next assertion shows the level is then running.
		form.Key(Keys.Q);
		Assert.Equal(GameState.MidLevel, game.State);
		// Passing needs the walker to fall and reach the exit within 20 real seconds of painted
		// frames.
		Assert.True(form.FramesUntil(() => game.State == GameState.EndStats, 20));
		// After a win, Q on the stats goes to Conclusion; after the loss in the clock test it goes
		// straight to Intro.
		form.Key(Keys.Q);
		Assert.Equal(GameState.Conclusion, game.State);
		form.Frame();
		// The frame painted before this click comes first; the click at the middle of the window
		// leads to the intro of level 2.
		form.Click(400, 300);
		Assert.Equal(GameState.Intro, game.State);
		Assert.EndsWith("level2.wav", game.SoundPath);
	}

	[Fact]
	public void PauseStopsTheClockWhichRunsOutIntoALossThatRestartsTheLevel()
	{
		TestForm form = new TestForm();
		LevelHandler game = form.Start("clock.ini");
		form.Key(Keys.Q);
		form.Key(Keys.P);
		// With the game paused, 1.5 seconds of frames pass with the state still MidLevel, so
		// FramesUntil returns false on its timeout.
		Assert.False(form.FramesUntil(() => game.State != GameState.MidLevel, 1.5));
		form.Key(Keys.P);
		// Unpaused, the clock must run out within 5 seconds.
		Assert.True(form.FramesUntil(() => game.State == GameState.EndStats, 5));
		form.Key(Keys.Q);
		Assert.Equal(GameState.Intro, game.State);
		// The loss restarts level 1 rather than moving on.
		Assert.EndsWith("level1.wav", game.SoundPath);
	}

	[Fact]
	public void ASkillIsGivenUntilNoneIsLeftAndRightClickMakesAWalker()
	{
		TestForm form = new TestForm();
		form.Start("exit.ini");
		form.Key(Keys.Q);
		// The returned melling is the one found at the point (x + 16, y + 20), so clicks aim at
		// its Center.
		Melling first = form.Walker(500, 371), second = form.Walker(600, 371);
		form.Click(DigX, ButtonY);
		form.Click(first.Center.X, first.Center.Y);
		// The type is read from whatever melling now stands at the point, as giving a skill can
		// put a new melling there in place of the walker.
		form.Frame();
		Assert.Equal(LemmingType.Digger, ModelManager.Singleton.GetMellingAtPoint(first.Center).Type);
		form.Click(second.Center.X, second.Center.Y);
		// The level holds one digger, so the second click changes nothing.
		Assert.Equal(LemmingType.Walker, ModelManager.Singleton.GetMellingAtPoint(second.Center).Type);
		// A right click turns the digger back into a walker.
		form.Click(first.Center.X, first.Center.Y, MouseButtons.Right);
		Assert.Equal(LemmingType.Walker, ModelManager.Singleton.GetMellingAtPoint(first.Center).Type);
	}

	[Fact]
	public void ABombCountsDownUntilNoneIsLeftAndBlowsAHole()
	{
		TestForm form = new TestForm();
		form.Start("exit.ini");
		form.Key(Keys.Q);
		Melling first = form.Walker(500, 371), second = form.Walker(600, 371);
		form.Click(BombX, ButtonY);
		form.Click(first.Center.X, first.Center.Y);
		form.Click(second.Center.X, second.Center.Y);
		Assert.True(first.IsExploding);
		Assert.False(second.IsExploding);
		// 120 updates of 0.05 s give the melling 6 seconds of countdown, without painting frames.
		for (int i = 0; i < 120; i++)
			first.Update(0.05f);
		Assert.Null(ModelManager.Singleton.GetMellingAtPoint(first.Center));
		Point feet = new Point(first.Center.X, first.Rectangle.Bottom + 2);
		// A point 2 pixels under where the melling stood is now open, while 20 pixels lower is
		// still solid, so the hole has a bottom.
		Assert.Equal(CollisionValue.AllowAll, CollisionDetector.Singleton[feet.X, feet.Y]);
		Assert.Equal(CollisionValue.AllowNone, CollisionDetector.Singleton[feet.X, feet.Y + 20]);
	}

	[Fact]
	public void AnExplosionBlowsAHoleInABuildersStair()
	{
		TestForm form = new TestForm();
		form.Start("exit.ini");
		Melling w = form.Walker(500, 371);
		// a brick as the builder lays it, beside the melling's middle
		OneWayObject stair = new OneWayObject(form.Game.Device, SpriteTexture.FilePath + "stair.tga", new Size(14, 7), new Vector2(w.Center.X + 5, w.Center.Y), MoveDirection.Right);
		UnanimatedSprite brick = (UnanimatedSprite)TestForm.Field(stair, null, "sprite");
		// The matrix is indexed row then column (see the digging test), so this is a pixel 3 down
		// and 7 right in the brick.
		Assert.True(brick.CollisionMatrix[3, 7]);
		w.Die(DeathBy.Explosion);
		Assert.False(brick.CollisionMatrix[3, 7]);
	}

	[Fact]
	public void FAndAClickTraceTheWalkerUnderTheCursorInAScrolledView()
	{
		TestForm form = new TestForm();
		form.Start("exit.ini");
		form.Key(Keys.Q);
		Mellings.Walker w = (Mellings.Walker)form.Walker(500, 371);
		// Scrolling the world 100 pixels left puts each level point 100 pixels left on screen, so
		// the click below subtracts 100.
		ModelManager.Singleton.WorldTransform.X = -100;
		// F is pressed and not released, so it is held during the click.
		form.Key(Keys.F, false);
		form.Click(w.Center.X - 100, w.Center.Y);
		Assert.True(w.Trace);
	}

	[Fact]
	public void AStopperTurnsAWalker()
	{
		TestForm form = new TestForm();
		form.Start("exit.ini");
		form.Key(Keys.Q);
		Melling walker = form.Walker(600, 371), stopper = form.Walker(700, 371);
		form.Click(StopX, ButtonY);
		form.Click(stopper.Center.X, stopper.Center.Y);
		Assert.True(form.FramesUntil(() => walker.MoveDirX == MoveDirection.Left, 10));
		// Starting at 600, the walker has moved at least 30 pixels right and turned before passing
		// the stopper at 700.
		Assert.InRange(walker.Location.X, 630, 700);
	}
}
