/*
 * A melling that falls normally until it has dropped more than safeFallHeight (5). It then slows
 * to MoveSpeedY 40 and, on landing, converts to a walker. HandleCollDetection runs the horizontal
 * pass and then the vertical pass on the same move. The horizontal pass uses CheckHorizontalSlope
 * to either step up onto terrain or turn around, and the vertical pass lands, bounces down or
 * keeps falling.
 */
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
			this.safeFallHeight = 5;
		}
		
		protected void HandleHorCollDetection(CollisionDetector c, int maxPixelSlope, MovingEventArgs e)
		{
			if (MoveDirX != MoveDirection.None)
			{
				if (c.CheckCollisionHorizontal(this,e.NewLocation))
				{
					Point colPoint;
					Point lowPoint;
					c.CheckHorizontalSlope(this, e.NewLocation, 4, MoveDirX, out lowPoint, out colPoint);
					
					// yDiff is how far the sprite must climb so that its bottom rests on the
					// collision point.
					float yDiff = e.NewLocation.Y-(colPoint.Y-RenderSize.Height);
					Vector2 testPos = new Vector2(e.NewLocation.X,lowPoint.Y - RenderSize.Height);
					
					bool newCollision = c.CheckCollisionHorizontal(this, testPos);
						
					// It turns around when the climb exceeds maxPixelSlope, or when the lifted
					// position still collides and yDiff is under maxPixelSlope + 500. Otherwise it
					// moves to the lifted position.
					if (yDiff > maxPixelSlope || (newCollision && yDiff-500 < maxPixelSlope))
					{
						if (MoveDirX == MoveDirection.Right)
							MoveDirX = MoveDirection.Left;
						else
							MoveDirX = MoveDirection.Right;
						e.Cancel = true;
					}
					else
						e.NewLocation = testPos;
				}
			}	
		}
		
		protected void HandleVerCollDetection(CollisionDetector c, int maxPixelSlope, MovingEventArgs e)
		{
			if (c.CheckCollisionVertical(this,e.NewLocation))
			{
				// Landing resets the fall height. Only a floater that has opened turns back into a
				// walker.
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
				// The vertical move is cancelled on any contact, even after the horizontal pass
				// changed NewLocation.
				e.Cancel = true;
				
			}
			else
			{
				this.MoveDirY = MoveDirection.Down;
				fallHeight += base.LastFallIncrement;
				// Past the back buffer height plus 20 pixels of falling, it leaves as offscreen.
				if (fallHeight > Form1.BackBufferHeight + 20)
				{
					this.Die(DeathBy.Offscreen);
				}
				else if (fallHeight > safeFallHeight && !isFloating)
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
