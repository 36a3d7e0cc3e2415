namespace Mellings
{
	public partial class Particle
	{
		public partial class MovingPoint
		{
			/// <summary>
			/// Moves by speed for the elapsed seconds (a positive Y speed is up) and counts a started decay down to 0.
			/// </summary>
			public void Update(float lastTime)
			{
				position.X += speed.X * lastTime;
				position.Y -= speed.Y * lastTime;
				// A decay of -1 means none was started, so it never counts down.
				if (decay > 0)
					decay--;
			}
		}
	}
}
