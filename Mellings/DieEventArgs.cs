using System;
using Microsoft.DirectX.Direct3D;

namespace Mellings
{
	/// <summary>
	/// Die event args tell which "death" we just had.
	/// </summary>
	public class DieEventArgs : EventArgs
	{
		/// <summary>
		/// Set only in the constructor, so handlers cannot change it.
		/// </summary>
		DeathBy howDied;
		public DieEventArgs(DeathBy death)
		{
			howDied  = death;
		}
		public DeathBy DeathBy
		{
			get{return howDied;}
		}
	}
}
