using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
 
 
namespace Mellings
{
	public class Floater : Melling
	{
		private float fallHeight;
		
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
		
		private bool isFloating = false;
		
		public Floater(Melling s, SpriteTexture t) : base(s,t)
		{
			this.w = 5;
		}
		
		protected void HandleHorCollDetection(CollisionDetector c, int maxPixelSlope, MovingEventArgs e)
		{
			if (MoveDirX != MoveDirection.None)
			{
				if (c.CheckCollisionHorizontal(this,e.NewLocation))
				{
					Point leftPoint;
					Point rightPoint;
					c.CheckHorizontalSlope(this, e.NewLocation, 4, MoveDirX, out rightPoint, out leftPoint);
					
					float newPosDif = e.NewLocation.Y-(leftPoint.Y-RenderSize.Height);
					Vector2 newNewVector = new Vector2(e.NewLocation.X,rightPoint.Y - RenderSize.Height);
					
					bool newCollision = c.CheckCollisionHorizontal(this, newNewVector);
						
					if (newPosDif > maxPixelSlope || (newCollision && newPosDif-500 < maxPixelSlope))
					{
						if (MoveDirX == MoveDirection.Right)
							MoveDirX = MoveDirection.Left;
						else
							MoveDirX = MoveDirection.Right;
						e.Cancel = true;
					}
					else
						e.NewLocation = newNewVector;
				}
			}	
		}
		
		protected void HandleVerCollDetection(CollisionDetector c, int maxPixelSlope, MovingEventArgs e)
		{
			if (c.CheckCollisionVertical(this,e.NewLocation))
			{
				if (this.MoveDirY == MoveDirection.Down)
				{
				
					MoveDirY = MoveDirection.None;
					if (this.isFloating)
					{
						fallHeight = 0;
						this.Die(DeathBy.ToWalker);
					}
					else
						fallHeight = 0;
				}
				else if (this.MoveDirY == MoveDirection.Up)
				{
					this.MoveDirY = MoveDirection.Down;
				}
				e.Cancel = true;
				
			}
			else
			{
				this.MoveDirY = MoveDirection.Down;
				fallHeight += base.LastFallIncrement;
				if (fallHeight > Form1.BackBufferHeight + 20)
				{
					this.Die(DeathBy.Offscreen);
				}
				else if (fallHeight > w && !isFloating)
				{
					this.isFloating = true;
					this.MoveSpeedY = 40;
				}
			}
		}		
		
		public override void HandleCollDetection(CollisionDetector c, int maxPixelSlope, MovingEventArgs e)
		{
			HandleHorCollDetection(c,maxPixelSlope,e);
			HandleVerCollDetection(c,maxPixelSlope,e);
	
		}
		
		public override LemmingType Type 
		{
			get 
			{
				return LemmingType.Floater;
			}
		}
		
	}
}
