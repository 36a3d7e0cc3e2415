/*
 * A stationary Melling that acts as a collision object for a limited life. While alive, each
 * melling touching its wide area gets a random IsOvating value if it had none. When its life runs
 * out, it clears IsOvating for the animated sprites in that area, replaces itself with a Walker,
 * and dies.
 */
using System;
using Microsoft.DirectX;
using System.Drawing;

namespace Mellings
{
	/// <summary>
	/// Summary description for OvaterClass.
	/// </summary>
	public class Ovater : Melling, ICollisionObject
	{

		MoveDirection prevDir;
		/// <summary>
		/// Remaining life, reduced by each update's elapsed time.
		/// </summary>
		float life = 2;

		System.Random rand = new System.Random();

		/// <summary>
		/// Stores the current direction in tempDirX and then stands still; a left-facing Ovater
		/// uses the flipped Walker texture.
		/// </summary>
		public Ovater(Melling s, SpriteTexture t) : base(s, t)
		{
			// store previous state
			prevDir = MoveDirX;
			tempDirX = MoveDirX;

			MoveDirX = MoveDirection.None;

			if(tempDirX == MoveDirection.Left)
				tex = Walker.FlippedTexture;

			ModelManager.Singleton.AddCollisionObject(this);
		}

		public void HandleCollision(Melling melling, MovedEventArgs e, out bool stopCollChecking)
		{
			// -1 marks a melling that is not ovating; only such mellings receive a new value in
			// [0, 1).
			if(melling.IsOvating == -1)
				melling.IsOvating = (float)(1 * rand.NextDouble());

			stopCollChecking = false;

		}

		public override void Update(float timeElapsed)
		{
			life -= timeElapsed;

			if(life < 0)
			{
				// On expiry, resets IsOvating to -1 for sprites still inside the area so they are
				// released.
				System.Collections.ArrayList list = ModelManager.Singleton.getSpritesInRect(this.CollisionRect);
				foreach(Melling m in list)
				{
					m.IsOvating = -1;
				}


				// Restores the saved direction before converting, then registers the walker and
				// unregisters this object before dying.
				MoveDirX = tempDirX;

				// change self into a walker
				Melling newLemming = ToLemmingType(LemmingType.Walker);
				ModelManager.Singleton.AddSprites(false, newLemming);
				ModelManager.Singleton.RemoveCollisionObject(this);
				Die(DeathBy.Undefined);
				return;

			}
				
			base.Update (timeElapsed);
		}

		protected override void OnDeath(DieEventArgs e)
		{
			MoveDirX = tempDirX;
			base.OnDeath (e);
		}

		/// <summary>
		/// Handles only vertical collisions, so the Ovater can fall but never turns at walls.
		/// </summary>
		public override void HandleCollDetection(CollisionDetector c, int maxPixelSlope, MovingEventArgs e)
		{
			base.HandleVertCollDetection (c, maxPixelSlope, e);
		}

		public override LemmingType Type
		{
			get{return LemmingType.Ovater;}
		}

		public override float FallHeight
		{
			get{return z;}
			set{z = value;}
		}


		/// <summary>
		/// Five widths wide and centred on the sprite: X = 100 and Width = 10 give X 80 to 130.
		/// </summary>
		public Rectangle CollisionRect
		{
			get
			{
				Rectangle r = this.Rectangle;
				return new Rectangle(new Point(r.X - 2*r.Width, r.Y),
					                 new Size(r.Width * 5, r.Height) );
			}
		}
	}
}
