using System;
using System.Drawing;

namespace Mellings
{
	public delegate void DieEventHandler(object sender, DieEventArgs e);
	public delegate void MovingEventHandler(object sender, MovingEventArgs e);
	public delegate void MovedEventHandler(object sender, MovedEventArgs e);
	public delegate void ChangeMoveDirectionEventHandler(object sender, MoveDirectionEventArgs e);
	public delegate void LemmingTypeEventHandler(object sender, LemmingTypeEventArgs e);
	public delegate void CollisionSpriteEventHandler(object sender, CollisionSpriteEventArgs e);
	/// <summary>
	/// Unlike the other handlers, the second argument is the melling itself rather than an
	/// EventArgs.
	/// </summary>
	public delegate void MouseOnMellingEventHandler(object sender, Melling m);

	/// <summary>
	/// Tells which column an animated sprite showed before the change.
	/// </summary>
	public class ColumnChangedEventArgs : EventArgs
	{
		int lastColumn;
		public ColumnChangedEventArgs(int lastColumn)
		{
			this.lastColumn = lastColumn;
		}
		public int LastColumn{get{return lastColumn;}}
	}

	/// <summary>
	/// Something in the level that mellings run into.
	/// </summary>
	public interface ICollisionObject
	{
		Rectangle CollisionRect { get; }
		/// <summary>
		/// stopCollChecking is an out parameter, so every implementation has to assign it before
		/// returning.
		/// </summary>
		void HandleCollision(Melling melling, MovedEventArgs e, out bool stopCollChecking);
	}

	/// <summary>
	/// Decides which cursor a LemCursor shows.
	/// </summary>
	public interface ICursorController
	{
	}

	/// <summary>
	/// One texel as LockRectangle hands it out (A8R8G8B8 in memory order).
	/// </summary>
	public struct Pixel
	{
		/// <summary>
		/// The field order b, g, r, a matches A8R8G8B8 in little-endian memory. Reordering the
		/// fields would break reading from a locked texture.
		/// </summary>
		public byte b, g, r, a;
	}
}
