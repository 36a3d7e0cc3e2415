/*
 * Checks sprite movement, animation frames, melling walking, floating, falling and digging by
 * calling Update with fixed time steps instead of painting frames, reading private fields by
 * reflection where needed. Level geometry comes from exit.ini as the comments describe. The last
 * test checks MultiBitArray on its own.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Mellings;
using Microsoft.DirectX;
using Xunit;

public class SpriteTests
{
	static AnimatedSprite Sprite(TestForm form)
	{
		// One row of three 32 by 41 frames; at 0.1 seconds per frame each Update(0.1f) moves one
		// column.
		AnimatedSprite s = new AnimatedSprite(SpriteTexture.FilePath + "Sprites\\walker.tga", form.Game.Device, 1, 3, new Size(32, 41), new Transform());
		s.SecondsPerFrame = 0.1f;
		return s;
	}

	[Fact]
	public void ACancelledMoveStaysPut()
	{
		TestForm form = new TestForm();
		form.Start("exit.ini");
		AnimatedSprite s = Sprite(form);
		bool moved = false;
		s.Moved += delegate { moved = true; };
		// Cancelling Moving leaves Location at zero and keeps Moved from being raised.
		s.Moving += delegate(object o, MovingEventArgs e) { e.Cancel = true; };
		s.Update(0.5f);
		Assert.Equal(new Vector2(0, 0), s.Location);
		Assert.False(moved);
	}

	[Fact]
	public void FramesAdvanceAndRaiseColumnChanged()
	{
		TestForm form = new TestForm();
		form.Start("exit.ini");
		AnimatedSprite s = Sprite(form);
		List<int> seen = new List<int>();
		// Each change is recorded as last column times ten plus the new one: 1 is 0 to 1, 12 is 1
		// to 2, 20 the wrap from 2 to 0, then 1 again.
		s.ColumnChanged += delegate(object o, System.EventArgs e) { seen.Add(((ColumnChangedEventArgs)e).LastColumn * 10 + s.Column); };
		for (int i = 0; i < 4; i++)
			s.Update(0.1f);
		Assert.Equal(new[] { 1, 12, 20, 1 }, seen);
		// Uncancelled, x grows by MoveSpeedX per second over 0.4 seconds in all.
		Assert.Equal(new Vector2(4 * 0.1f * s.MoveSpeedX, 0), s.Location);
	}

	[Fact]
	public void AWalkerClimbsAStepAndTurnsAtAWall()
	{
		TestForm form = new TestForm();
		form.Start("exit.ini");
		// the floor is at 420 left of x 400 and at 410 right of it; a block stands at x 900
		Melling w = form.Walker(340, 381);
		for (int i = 0; i < 400 && w.Location.X < 420; i++)
			w.Update(0.02f);
		// The 10 pixel step up lifts the top from 381 to around 371.
		Assert.InRange(w.Location.Y, 369, 371);
		// At most 4000 steps of 0.02 s, 80 seconds of walking, stopping once it turns.
		for (int i = 0; i < 4000 && w.MoveDirX == MoveDirection.Right; i++)
			w.Update(0.02f);
		Assert.Equal(MoveDirection.Left, w.MoveDirX);
		Assert.Same(Mellings.Walker.FlippedTexture, w.SpriteTexture);
		// It turns near the block at x 900.
		Assert.InRange(w.Location.X, 870, 890);
	}

	[Fact]
	public void AFloaterFloatsDownEachLedge()
	{
		TestForm form = new TestForm();
		form.Start("exit.ini");
		// after its first landing it walks off ledges, the last the 10 pixel one at x 400, walking left
		Melling w = form.Walker(600, 100);
		w.IsFloater = true;
		bool floated = false;
		// The loop ends once it walks left past x 360, beyond the ledge at 400, or after 4000
		// steps.
		for (int i = 0; i < 4000 && !(w.MoveDirX == MoveDirection.Left && w.Location.X < 360); i++)
		{
			w.Update(0.02f);
			// Only the drop over the 10 pixel ledge while walking left counts; a vertical speed of
			// exactly 40 is taken as floating.
			if (w.MoveDirX == MoveDirection.Left && w.Location.X < 400 && w.Location.Y > 372)
				floated |= w.MoveSpeedY == 40;
		}
		Assert.True(floated);
	}

	[Fact]
	public void ALongFallKillsWithTheSplatAndOneSplash()
	{
		TestForm form = new TestForm();
		form.Start("exit.ini");
		Melling w = form.Walker(600, 100);
		DeathBy death = DeathBy.Undefined;
		w.Death += delegate(object o, DieEventArgs e) { death = e.DeathBy; };
		// Updates stop once no mellings are left.
		for (int i = 0; i < 2000 && ModelManager.Singleton.NumLemmings > 0; i++)
			w.Update(0.02f);
		Assert.Equal(DeathBy.Falling, death);
		ArrayList particles = (ArrayList)TestForm.Field(ModelManager.Singleton, null, "particleEffects");
		// a frame of the splat each update, as UpdateAll plays it (its frame time is the session's average)
		SpriteAnimationPlayer player = (SpriteAnimationPlayer)TestForm.Field(ModelManager.Singleton, null, "player");
		// The player's first animation is taken as the splat.
		AnimatedSprite splat = (AnimatedSprite)((ArrayList)TestForm.Field(player, null, "animations"))[0];
		for (int i = 0; i < 20; i++)
		{
			player.UpdateAnimations(0.07f);
			ModelManager.Singleton.RenderAll();
		}
		// Twenty splat frames leave exactly one particle effect and a single ColumnChanged handler
		// on the splat, so playing it on does not add more.
		Assert.Equal(1, particles.Count);
		Assert.Single(((System.Delegate)TestForm.Field(splat, typeof(AnimatedSprite), "ColumnChanged")).GetInvocationList());
	}

	[Fact]
	public void DiggingClearsTheMapAndTheTexture()
	{
		TestForm form = new TestForm();
		form.Start("exit.ini");
		Melling w = form.Walker(500, 371);
		// ToLemmingType returns a new melling, so the walker is removed with Die and the digger
		// added in its place.
		Melling digger = w.ToLemmingType(LemmingType.Digger);
		w.Die(DeathBy.Undefined);
		ModelManager.Singleton.AddSprites(false, digger);
		UnanimatedSprite ground = (UnanimatedSprite)TestForm.Field(ModelManager.Singleton, null, "foreGround");
		Assert.Equal(CollisionValue.AllowNone, CollisionDetector.Singleton[516, 420]);
		// The detector is indexed x then y, the texture matrix row y then column x; both are solid
		// at this point before digging.
		Assert.True(ground.CollisionMatrix[420, 516]);
		// 500 steps of 0.02 s give the digger 10 seconds.
		for (int i = 0; i < 500; i++)
			digger.Update(0.02f);
		Assert.Equal(CollisionValue.AllowAll, CollisionDetector.Singleton[516, 420]);
		Assert.False(ground.CollisionMatrix[420, 516]);
	}

	[Fact]
	public void TheCollisionMapHoldsFourValuesAndIsOpenPastItsEdges()
	{
		// From the asserts, x 0 to 9 and y 0 to 19 are inside; 10 and 20 are outside.
		MultiBitArray map = new MultiBitArray(10, 20);
		// All four values read back as written, so each cell keeps them apart.
		foreach (CollisionValue v in new[] { CollisionValue.AllowNone, CollisionValue.AllowLeft, CollisionValue.AllowRight, CollisionValue.AllowAll })
		{
			map[3, 5] = v;
			Assert.Equal(v, map[3, 5]);
		}
		map[9, 19] = CollisionValue.AllowNone;
		// Writes outside the array are lost, and reads there give AllowAll.
		map[10, 19] = CollisionValue.AllowNone;
		map[-1, 0] = CollisionValue.AllowNone;
		map[0, 20] = CollisionValue.AllowNone;
		Assert.Equal(CollisionValue.AllowNone, map[9, 19]);
		Assert.Equal(CollisionValue.AllowAll, map[10, 19]);
		Assert.Equal(CollisionValue.AllowAll, map[-1, 0]);
		Assert.Equal(CollisionValue.AllowAll, map[0, 20]);
		// An unwritten cell next to [-1, 0] reads AllowAll, so that write did not land inside the
		// array.
		Assert.Equal(CollisionValue.AllowAll, map[1, 0]);
	}
}
