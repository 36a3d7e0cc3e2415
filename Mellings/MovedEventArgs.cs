/*
 * Carries a sprite's location from before a move; ModelManager's s_Moved handler passes it through
 * to each touched collision object's HandleCollision.
 */
using System;
using Microsoft.DirectX;

namespace Mellings
{
	/// <summary>
	/// Summary description for MovedEventArgs.
	/// </summary>
	public class MovedEventArgs : EventArgs
	{
		Vector2 oldLocation;
		public MovedEventArgs(Vector2 oldLocation)
		{
			this.oldLocation = oldLocation;
		}

		public Vector2 OldLocation{get{return this.oldLocation;}}
	}
}
