/*
 * Makes a region of the collision map passable in one horizontal direction only. One constructor
 * rewrites blocked cells of an existing rectangle; the other creates a sprite and registers it
 * through ModelManager with a one-way collision value. HandleCollision does nothing, so other
 * collision objects are still checked.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;

namespace Mellings
{
	/// <summary>
	/// Summary description for OneWayObject.
	/// </summary>
	public class OneWayObject : ICollisionObject
	{
		UnanimatedSprite sprite;
		CollisionDetector cd;
		Rectangle rect;
		MoveDirection allowDirection;
		int maxPixelSlope = 19;

		public OneWayObject(Device device, Rectangle r, MoveDirection allowDirection)
		{
			CollisionValue cv;

			// Right and Left map to their one-way values; any other direction maps to AllowNone,
			// so the rectangle remains blocked.
			if(allowDirection == MoveDirection.Right)
				cv = CollisionValue.AllowRight;
			else if(allowDirection == MoveDirection.Left)
				cv = CollisionValue.AllowLeft;
			else
				cv = CollisionValue.AllowNone;

			// Only cells currently AllowNone are targeted for the change to the one-way value.
			CollisionDetector.Singleton.ChangeCollisionRect(r, CollisionValue.AllowNone, cv);
		}

		public OneWayObject(Device device, string fileName, Size size, Vector2 location, MoveDirection allowDirection)
		{
			// Throws ArgumentException for None or any other non-horizontal direction.
			if(allowDirection != MoveDirection.Left && allowDirection != MoveDirection.Right)
				throw new ArgumentException("Allow direction must be either left or right in a one way object.");

			this.allowDirection = allowDirection;

			sprite = new UnanimatedSprite(fileName, device, size, ModelManager.Singleton.WorldTransform);
			sprite.Location = location;

			cd = new CollisionDetector(size.Width, size.Height, new Point((int)location.X, (int)location.Y) );

			// add to collision map
			
			CollisionValue cv;

			if(allowDirection == MoveDirection.Left)
				cv = CollisionValue.AllowLeft;
			else
				cv = CollisionValue.AllowRight;

			// Inserts the sprite among the unanimated sprites and adds it to the collision map
			// with the one-way value.
			ModelManager.Singleton.AddSprites(true, cv, sprite);

			rect = sprite.Rectangle;
		} 

		public Rectangle CollisionRect
		{
			get
			{
				return rect;
			}
		}

		/// <summary>
		/// Sets collFound to false and takes no action of its own.
		/// </summary>
		public void HandleCollision(Melling melling, MovedEventArgs e, out bool collFound)
		{
			collFound = false; // let others check for collisions
		}





	}
}
