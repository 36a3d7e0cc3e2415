/*
 * Carries the move direction a sprite had before a direction change, exposed read-only to event
 * handlers.
 */
using System;

namespace Mellings
{
	/// <summary>
	/// Summary description for MoveDirectionEventArgs.
	/// </summary>
	public class MoveDirectionEventArgs : EventArgs
	{
		MoveDirection oldDir;
		public MoveDirectionEventArgs(MoveDirection oldMoveDirection)
		{
			oldDir = oldMoveDirection;
		}
		public MoveDirection OldMoveDirection{get{return oldDir;}}

	}
}
