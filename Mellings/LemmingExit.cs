/*
 * Counts the mellings that reach the door. The collision rectangle is a 4-pixel strip down the
 * middle of the sprite, and each hit removes the melling and adds one to lemmingsSaved.
 */
using System;
using System.Drawing;
using Microsoft.DirectX.Direct3D;

namespace Mellings
{
	/// <summary>
	/// The door out: a melling that walks through its middle is saved.
	/// </summary>
	public class LemmingExit : ICollisionObject
	{
		public event EventHandler Won;
		UnanimatedSprite sprite;
		int numberToWin;
		int lemmingsSaved = 0;

		public LemmingExit(Device device, string texture, int numberToWin, Point location, Size size)
		{
			this.numberToWin = numberToWin;
			sprite = new UnanimatedSprite(texture, device, size, ModelManager.Singleton.WorldTransform);
			sprite.PointLocationNoEvent = location;
		}

		public Rectangle CollisionRect
		{
			get
			{
				Rectangle r = sprite.Rectangle;
				// For example, a 40-wide door at x 200 gives a strip from x 218 up to 222.
				return new Rectangle(r.X + r.Width / 2 - 2, r.Y, 4, r.Height);
			}
		}

		public void HandleCollision(Melling melling, MovedEventArgs e, out bool stopCollChecking)
		{
			// The melling has been removed, so no further collision objects are checked for it.
			stopCollChecking = true;
			lemmingsSaved++;
			melling.Die(DeathBy.Undefined);
			// The equality test means Won fires only on the melling that reaches the target
			// exactly.
			if(lemmingsSaved == numberToWin && Won != null)
				Won(this, EventArgs.Empty);
		}

		public int NumberToWin
		{
			get{return numberToWin;}
		}
		public int LemmingsSaved
		{
			get{return lemmingsSaved;}
		}
		public void draw()
		{
			sprite.Render();
		}
	}
}
