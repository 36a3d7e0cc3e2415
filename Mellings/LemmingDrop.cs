/*
 * Places the hatch sprite in the level. Once Start is called, it creates one walker at the drop
 * point every 1.5 seconds on a System.Timers.Timer until the count runs out. Because no
 * SynchronizingObject is set, each tick runs off the form's thread. Unpause restarts the timer
 * only after Start has run.
 */
using System.Drawing;
using Microsoft.DirectX.Direct3D;

namespace Mellings
{
	/// <summary>
	/// The hatch that drops the level's mellings one at a time.
	/// </summary>
	public class LemmingDrop
	{
		int lemmingsLeft;
		Device device;
		ModelManager mm = ModelManager.Singleton;
		Point dropPoint;
		bool started = false;
		System.Timers.Timer timer = new System.Timers.Timer(1500);

		public LemmingDrop(int count, Device device, Point location, Size size, string texture)
		{
			lemmingsLeft = count;
			this.device = device;
			// Centers a 32-wide melling in the hatch, with its top 39 pixels above the hatch
			// bottom; for example, an 80-wide hatch at x 100 drops at x 124.
			dropPoint = new Point(location.X + (size.Width - 32) / 2, location.Y + size.Height - 39);
			UnanimatedSprite hatch = new UnanimatedSprite(texture, device, size, mm.WorldTransform);
			hatch.PointLocationNoEvent = location;
			mm.AddSprites(false, hatch);
			timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
		}

		public void Start()
		{
			started = true;
			timer.Start();
		}
		public bool Started
		{
			get{return started;}
		}
		public void Pause()
		{
			timer.Stop();
		}
		public void Unpause()
		{
			if(started)
				timer.Start();
		}
		public int LemmingsLeft
		{
			get{return lemmingsLeft;}
		}

		void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// The timer stops on the first tick after the last drop, not on the drop itself.
			if(lemmingsLeft <= 0)
			{
				timer.Stop();
				return;
			}
			mm.CreateWalker(device, dropPoint);
			lemmingsLeft--;
		}
	}
}
