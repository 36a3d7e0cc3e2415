/*
 * Drives a melling that plows sideways through terrain. In the first frames of each animation
 * cycle it holds still; in the rest it moves and tests its top-middle points for walls. A wall
 * more than 5 pixels above its feet goes to the CollisionChanger on the leading side and counts as
 * a hit for that cycle. Two straight cycles without a hit, or a fall beyond 10, turn it back into
 * a walker. tempDirX keeps the travel direction while Update sets MoveDirX to None.
 */
namespace Mellings
{
	using System;
	using System.Drawing;
	using Microsoft.DirectX;
  
	public class Plower : Melling
	{
		Point[] topMiddle;

		readonly float maxLength = 4;
		readonly bool DEBUG = false;
		bool showColl = false;
		float fallHeight = 0;

		bool collisionFoundInCycle = false;
		bool firstCycle = true;
		readonly float maxPlowerFallHeight = 10;
		float curLength = 0;
		int lastColumn;
		int cycles = 0;

		public Plower(Melling s, SpriteTexture t, int numRows, int numCols, Size collisionSize, Size renderSize, float yPixelOffset) : base(s, t, numRows, numCols, collisionSize, renderSize)
		{
			YPixelOffset = yPixelOffset;
			MoveSpeedX = 40;
			maxLength = Rectangle.Width*.75f;

			// Begins on the first moving frame; Update holds the frames below 4 (right) or above
			// 11 (left) in place.
			if (MoveDirX == MoveDirection.Right)
			{
				Column = 4;
			} else if (MoveDirX == MoveDirection.Left)
			{
				Column = 11;
			}

			lastColumn = Column;
			SecondsPerFrame = 0.05f;

			// Keeps the first half of middleColumn for the horizontal wall test.
			topMiddle = new Point[middleColumn.Length/2];
			for (int a=0;a<middleColumn.Length/2;a++)
			{
				topMiddle[a] = middleColumn[a];
			}
		}

		public override float FallHeight
		{
			get { return fallHeight; }
			set { fallHeight = value; }
		}

		public override LemmingType Type
		{
			get { return LemmingType.Plower; }
		}

		private void CheckIfWalker()
		{
			if (curLength > maxLength)
			{
				Die(DeathBy.ToWalker);
			}
		}

		private void CheckIfDonePlowing()
		{
			// Column 0 to the right, or 12 to the left, marks the start of a new cycle.
			if (
				((tempDirX==MoveDirection.Right) && (Column == 0))||
				((tempDirX==MoveDirection.Left)&& (Column == 12))
				)
			{                
				if (firstCycle)
				{
					firstCycle = false;
				}
				if (!collisionFoundInCycle)
				{
					// Example: a cycle ends with no wall and cycles becomes 1; the next such cycle
					// finds 1 and turns the plower into a walker. A cycle with a wall resets the
					// count.
					if (cycles >= 1) 
					{ 
						this.Die(DeathBy.ToWalker);
					}
					cycles++;
				}else
				{
					cycles = 0;
				}
				collisionFoundInCycle = false;
			}
		}

		private bool HandleHorCollision(CollisionDetector c, int maxPixelSlope, MovingEventArgs e)
		{
			Point checkedPoint, foundPoint;
			c.CheckHorizontalSlope(this, e.NewLocation, 3, MoveDirX, out checkedPoint, out foundPoint);

			// With y growing downward, yDiff is how far above the plower's top the found point
			// would place it; more than 5 pixels is a wall to plow, less is a slope to step onto.
			float yDiff = e.NewLocation.Y - (foundPoint.Y - RenderSize.Height);
			if (yDiff > 5)
			{
				if (MoveDirX == MoveDirection.Right)
				{
					CollisionDetector.Singleton.CollisionChanger.Contact(this.RightRect);
				}else
				{
					CollisionDetector.Singleton.CollisionChanger.Contact(this.LeftRect);
				}
				curLength = 0;
				collisionFoundInCycle = true;
				System.Console.WriteLine("FOUND");
				return false;
			} 
			else
			{
				// Steps onto the slope by setting the feet on the checked point and stopping
				// vertical movement.
				e.NewLocation = new Vector2(e.NewLocation.X, checkedPoint.Y - RenderSize.Height);
				MoveDirY = MoveDirection.None;
			}
			return false;
		}

		private bool HandleHorCollDetection(CollisionDetector c, int maxPixelSlope, MovingEventArgs e)
		{
			// Distance travelled since the last wall contact; HandleHorCollision resets it.
			curLength += Math.Abs(LastHorizontalIncrement);
			Point[] topMiddle;
			// both ups and downs with no movement shouldn't produce collisions...
			if (MoveDirY != MoveDirection.None)
			{
				// An empty point set is how both cases skip the wall test.
				topMiddle = new Point[0];
			}else if (MoveDirX == MoveDirection.None)
			{
				topMiddle = new Point[0];
			} else
			{
				// A copy is passed, so the stored points are not shared with the detector.
				topMiddle = (Point[])this.topMiddle.Clone();
			}

			if (c.CheckCollisionHorizontal(topMiddle, e.NewLocation, MoveDirection.Undefined))
			{
				if (this.HandleHorCollision(c, maxPixelSlope, e))
				{
					return true;
				}
			} 
			else
			{
				Point checkedPoint;                
				bool foundPoint = false;
				bool foundBadSlope = false;
				// Probes 13 offsets, from 5 pixels behind to 7 ahead, for ground more than 4
				// pixels above the feet.
				for (int i=-5;i<8;i++)
				{
					foundPoint = c.CheckCollisionHorizontal((Point[])rightPoints.Clone(), Vector2.Add(e.NewLocation, new Vector2(i, 0)), MoveDirX, out checkedPoint);
					float yDiff = e.NewLocation.Y - (checkedPoint.Y- RenderSize.Height);
					if ( (foundPoint && yDiff > 4))
					{
						foundBadSlope = true;
					}
				}

				if (!foundBadSlope)
				{
					if (DEBUG) { Console.Write("CHANGED FROM PLOWER TO WALKER"); }
					return false;
				}
			}
			return false;
		}
		public override void HandleCollDetection(CollisionDetector c, int maxPixelSlope, MovingEventArgs e)
		{
			if (HandleHorCollDetection(c, maxPixelSlope, e)) return;

			// Raises the walker death event but still runs the vertical checks below.
			if (fallHeight > maxPlowerFallHeight) OnDeath(new DieEventArgs(DeathBy.ToWalker));
			// On contact, landing from a fall ends it, with death beyond safeFallHeight; rising
			// turns into falling; the move is cancelled in both cases.
			if (c.CheckCollisionVertical(this, e.NewLocation))
			{
				if (MoveDirY == MoveDirection.Down)
				{
					MoveDirY = MoveDirection.None;
					if (fallHeight > safeFallHeight)
					{
						this.OnDeath(new DieEventArgs(DeathBy.Falling));
					}else
					{
						fallHeight=0;
					}
				}else if (MoveDirY == MoveDirection.Up)
				{
						MoveDirY = MoveDirection.Down;
				}
				e.Cancel = true;
				return;
			} else
			{
				MoveDirY = MoveDirection.Down;
				// Unsupported: the fall accumulates, and 100 pixels past the back-buffer height
				// counts as off screen.
				fallHeight+=LastFallIncrement;
				if (fallHeight > (Form1.BackBufferHeight+100))
				{
					Die(DeathBy.Offscreen);
				}
			}
		}
		
		protected override void AdvanceFrame()
		{
			// tempDirX keeps the frames stepping while Update has set MoveDirX to None.
			if ((MoveDirX == MoveDirection.Right) || (tempDirX == MoveDirection.Right)) 
			{                
				if ((Column+1) < NumberSpritesCol)
				{
					Column++;
				} else
				{
					Column = 0;
				}
			}
			else if ((MoveDirX == MoveDirection.Left) || (tempDirX == MoveDirection.Left))
			{
				if ((Column) > 0)
				{
					Column--;
				} else
				{
					Column = NumberSpritesCol-1;
				}
			}
		}
		
		public override void Update(float lastTime)
		{
			if (MoveDirX != MoveDirection.None)
			{
				tempDirX = MoveDirX;
			}
			
			if (tempDirX == MoveDirection.Right)
			{
				
				// Holds horizontal movement in the early frames; CheckIfDonePlowing runs once per
				// column change, not once per update.
				if (Column < 4)
				{
					MoveDirX = MoveDirection.None;
					if (lastColumn != Column)
					{
						CheckIfDonePlowing();
						lastColumn = Column;
					}
				}

			}else if (tempDirX == MoveDirection.Left)
			{
				if (Column > 11)
				{
					MoveDirX = MoveDirection.None;
					if (lastColumn != Column)
					{
						CheckIfDonePlowing();
						lastColumn = Column;
					}
				}
			}
			// The base update runs with MoveDirX possibly None, so the sprite does not slide in
			// hold frames; restoring it afterwards keeps the direction.
			base.Update (lastTime);

			MoveDirX = tempDirX;
		}

		public override void FlipTexture()
		{
			base.FlipTexture ();
		}

		protected override void OnDeath(DieEventArgs e)
		{
			if (e.DeathBy == DeathBy.ToWalker)
			{
				// Gives the base handling the travel direction rather than the None of a hold
				// frame.
				MoveDirX = tempDirX;
			}
			base.OnDeath (e);
		}
	}

}
