/*
 * Carries the location a sprite is about to move to; because NewLocation is settable and the class
 * derives from CancelEventArgs, handlers can adjust the target or set Cancel.
 */
using Microsoft.DirectX;

namespace Mellings
{
	/// <summary>
	/// Summary description for MovingEventArgs.
	/// </summary>
	public class MovingEventArgs : System.ComponentModel.CancelEventArgs
	{
		private Vector2 newLocation;
		public MovingEventArgs(Vector2 newLocation)
		{
			this.newLocation = newLocation;
		}

		public Vector2 NewLocation
		{
			get{return this.newLocation;}
			set{this.newLocation = value;}
		}
	}
}
