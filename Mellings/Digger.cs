/*
 * A melling that digs straight down. Its 25-frame animation moves it down only on frame 11 and
 * throws dirt particles on frame 15. Each collision pass adds the last fall step to the dig depth,
 * and past 50 it turns back into a walker. With ground below it clears its own rectangle through
 * CollisionChanger and stands still horizontally. Without ground it counts fall height: past 7 it
 * clears and converts, and far below the screen it dies.
 */
using System;
using System.Drawing;
using Microsoft.DirectX.Direct3D;
 
 
namespace Mellings
{
	public class Digger : Melling
	{
		private float fallHeight;
		
		private static SpriteTexture diggerTexture = null;
		

		public static void CreateTexture(Microsoft.DirectX.Direct3D.Device device)
		{
			diggerTexture = new SpriteTexture(device,SpriteTexture.FilePath + "Sprites\\digger.tga",new Size(950,45));
			diggerTexture.DisposableTexture = false;
		}
		
		private readonly float maxFallHeight = 7;
		private readonly float maxDigHeight = 50;
		
		private float curDigHeight = 0;
		

		private readonly float pause = 1000;
		private readonly float fraction = 0.125f;
		private float cycle = 0;
		
		private Point[] semiBottomMiddle;
		private MoveDirection lastMoveDirection;
		
		public Digger(Melling s, SpriteTexture t) : base(s,t)
		{
			this.lastMoveDirection = s.MoveDirX;
			this.MoveDirY = MoveDirection.None;
			// A single probe one pixel below the first bottom-middle point. Update uses it to
			// detect that the ground has gone.
			semiBottomMiddle = new Point[]{new Point(this.bottomMiddle[0].X,this.bottomMiddle[0].Y+1)};
			this.YPixelOffset = 6;
			this.NumberSpritesCol = 25;
			this.RenderSize = new Size(38,45);
			this.MoveSpeedY = 120;
			this.MoveSpeedX = 0;
			this.SecondsPerFrame = 0.05f;
			this.tex = diggerTexture;
		}
		
		public override float FallHeight
		{
			get 
			{ 
				return fallHeight;
			}
			set
			{
				fallHeight = value;
			}
		}
		
		public override LemmingType Type 
		{
			get 
			{
				return LemmingType.Digger;
			}
		}
		
		
		
		public override Point[] CollisionPointsVertical
		{
			get 
			{
				// Uses the semiMiddleRow points in place of the base's vertical points.
				return (Point[])semiMiddleRow.Clone();
			}
		}
		
		public override void HandleCollDetection(CollisionDetector c, int maxPixelSlope, MovingEventArgs e)
		{
			// Grows on every pass, whether or not there is ground below.
			this.curDigHeight += base.LastFallIncrement;
			
			if (this.curDigHeight > maxDigHeight)
			{
				this.MoveDirX = lastMoveDirection;
				this.Die(DeathBy.ToWalker);
			}
			
			if (CollisionDetector.Singleton.CheckCollisionVertical(this,e.NewLocation))
			{
				// Standing still horizontally also turns off the ground check in Update.
				MoveDirX = MoveDirection.None;
				c.CollisionChanger.Contact(Rectangle);
				this.fallHeight = 0;
				return;
			}
			else
			{
				// Takes back the earlier direction while falling, which turns the Update check on
				// again.
				MoveDirX = lastMoveDirection;
				fallHeight += base.LastFallIncrement;
				
				// Past the back buffer height plus 100 pixels of falling, it leaves as offscreen.
				if (fallHeight > Form1.BackBufferHeight + 100)
				{
					this.Die(DeathBy.Offscreen);
					return;
				}
				
				if (fallHeight > maxFallHeight)
				{
					CollisionDetector.Singleton.CollisionChanger.Contact(this.Rectangle);
					// After a fall of more than 7 pixels, the walker always starts facing right.
					this.MoveDirX = MoveDirection.Right;
					Die(DeathBy.ToWalker);
					return;
				}
			}		
		}
		
		#region overrides
		protected override void OnColumnChanged(EventArgs e)
		{
			base.OnColumnChanged (e);
			
			// Down only on column 11, so the dig advances once per animation cycle.
			if (this.Column == 11)
				this.MoveDirY = MoveDirection.Down;
			else
				this.MoveDirY = MoveDirection.None;
			
			// 200 particles are thrown from the right edge, 4 pixels below the top.
			if (this.Column == 15)
				Particle.Splash(200,this.Location.X + this.Rectangle.Width,this.Location.Y+4,1,50,Particle.Gradient(Color.BlanchedAlmond,Color.Black,50),0.5f, this.Device);
		}
		
		
		public override void Update(float lastTime)
		{
			base.Update (lastTime);
			
			// When moving sideways with no ground one pixel below the feet, death is raised
			// directly with ToWalker.
			if (MoveDirX != MoveDirection.None && !CollisionDetector.Singleton.CheckCollisionVertical(semiBottomMiddle,Location,MoveDirX))
				OnDeath(new DieEventArgs(DeathBy.ToWalker));
		}
		
		
		protected override void OnDeath(DieEventArgs e)
		{		
			if (e.DeathBy == DeathBy.ToWalker)
			{
				// Gives the walker the direction it had before digging and the remembered vertical
				// direction.
				this.MoveDirX = lastMoveDirection;
				this.MoveDirY = tempDirY;
			}
			this.dead = true;
			
			base.OnDeath (e);
		}
		#endregion
	}
}
