/*
 * A melling that builds a staircase. It plays a 28-frame animation, and each time the animation
 * wraps it lays a stair brick and moves the sprite Move pixels forward and 8 pixels up. The
 * constructor picks the normal or the mirrored sheet from the direction, so CreateTexture must
 * have run first. OnColumnChanged drives the work: it checks for walls at the first frame of each
 * pass and lays bricks at the wrap. Running out of bricks, hitting a wall or any change of
 * direction ends the state through Die(DeathBy.ToWalker), and OnDeath then hands tempDirX back to
 * the walker.
 */
using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
 
namespace Mellings
{
	public class Builder : Walker
	{
		private float fallHeight;
		private static SpriteTexture buildTexture = null;
		private static SpriteTexture flippedBuildTexture = null;
		private readonly float maxLength = 10;
		private readonly bool DEBUG = false;
		private int blocks = 8;

		public static float BrickMove = 10;
		public static float Move = 11;
		public static float YMove = 1;
		private readonly float maxBuilderFallHeight = 20f;
		private readonly float pause = 1555;
		private readonly float fraction = 0.125f;
		private float cycle = 0;
		private float curLength = 0;
				
		private bool toWalker = false;
		
		public Builder(Melling s, SpriteTexture t) : base(s,t)
		{
			// A source melling that was standing still has no direction of its own, so the
			// remembered direction is used instead.
			if (s.MoveDirX == MoveDirection.None)
			{
				this.MoveDirX = s.TempDirX;
			}
			
			this.YPixelOffset = 3;
			this.NumberSpritesCol = 28;
			this.RenderSize = new Size(40,50);
            this.MoveSpeedX = 0;
			this.SecondsPerFrame = 0.05f;
			// With this handler, any later change of MoveDirX converts the builder back into a
			// walker.
			MoveDirectionXChanged +=new ChangeMoveDirectionEventHandler(Builder_MoveDirectionXChanged);
			
			// Facing left starts at column 26, because AdvanceFrame counts down when facing left.
			// The flipped sheet is played backward, and the wall ahead is checked at once.
			if (tempDirX == MoveDirection.Left || MoveDirX == MoveDirection.Left)
			{
				this.Column = this.NumberSpritesCol-2;
				this.tex = flippedBuildTexture;
				this.XPixelOffset = -7;
				this.CheckBuilderCollision(MoveDirection.Left);
			}
			else
				this.tex = buildTexture;
		}
				
		/// <summary>
		/// Facing left, it probes Move pixels to the left and 8 up, and on a hit only sets
		/// toWalker, which AdvanceFrame acts on later. Facing right, it probes 4 pixels right and 8
		/// up and dies at once, returning false.
		/// </summary>
		private bool CheckBuilderCollision(MoveDirection m)
		{
			if (m == MoveDirection.Left)
			{
				Vector2 loc = new Vector2(location.X-Move,location.Y-8);
				if (CollisionDetector.Singleton.CheckCollisionHorizontal(middleColumnGroup, loc, MoveDirection.Undefined))
				{
					tempDirX = MoveDirection.Left;
					toWalker = true;
					return true;
				}
				
			}
			else if (m == MoveDirection.Right)
			{
				Vector2 loc = new Vector2(location.X+4,location.Y-8);
				if (CollisionDetector.Singleton.CheckCollisionHorizontal(middleColumnGroup, loc, MoveDirection.Undefined))
				{
					Die(DeathBy.ToWalker);
				}
			}
			
			return false;
		}
		
		public override void Update(float elapsedTime)
		{
			base.Update (elapsedTime);
		}
		
	
		protected override void OnColumnChanged(EventArgs e)
		{
			base.OnColumnChanged (e);
			int last = ((ColumnChangedEventArgs)e).LastColumn;
			
			// Column 1 after 0 is the first step of a rightward pass. Column 26 after 27 is the
			// first step of a leftward pass.
			if (Column == 1 && last == 0)
				CheckBuilderCollision(MoveDirection.Right);
			else if (Column == NumberSpritesCol - 2 && last == NumberSpritesCol - 1)
				CheckBuilderCollision(MoveDirection.Left);
			
			// A wrap from 27 to 0 ends a rightward cycle. For example, location (100,200) lays a
			// brick relative to that spot and then moves to (111,192).
			if (this.Column == 0 && last == NumberSpritesCol-1)
			{
				
				if (MoveDirX == MoveDirection.Right)
				{
					Vector2 newLoc = new Vector2(location.X+Move,location.Y-8);
					this.LayBrick();
					this.LocationNoEvent = newLoc;
					
					// blocks starts at 8, so the eighth brick ends the build.
					if (blocks <= 0)
						this.Die(DeathBy.ToWalker);
					this.CheckBuilderCollision(MoveDirection.Right);
				}
			}
			else if 
				(this.Column ==  NumberSpritesCol-1 && last == 0
				&& MoveDirX == MoveDirection.Left)
			{
				this.LayBrick();
				this.LocationNoEvent = new Vector2(location.X-Move,location.Y-8);
				if (blocks <= 0)
				{
					// Clears the -7 offset used by the mirrored sheet before the walker takes
					// over.
					this.XPixelOffset = 0;
					this.tempDirX = MoveDirection.Left;
					this.Die(DeathBy.ToWalker);
				}
				CheckBuilderCollision(MoveDirection.Left);
			}
		}

		/// <summary>
		/// The sheet is 1120 pixels wide, which gives 28 frames of 40 pixels. Both textures are
		/// shared by every builder and are marked not disposable.
		/// </summary>
		public static void CreateTexture(Device device)
		{
			buildTexture = new SpriteTexture(device,SpriteTexture.FilePath + "Sprites\\builder.tga",new Size(1120,50));
			buildTexture.DisposableTexture = false;
			flippedBuildTexture = buildTexture.HorizontalFlip();
			flippedBuildTexture.DisposableTexture = false;
		}
		
		private void LayBrick()
		{
			MoveDirection m;
			Vector2 v;
			
			int h = 7;
			float y = 4;
			if (MoveDirX == MoveDirection.Right)
			{
				// The brick's top sits 7 pixels above the bottom of the collision box. It is
				// placed 24 pixels right of the location, or 5 pixels left when moving left.
				v = new Vector2(location.X+24,location.Y+this.CollisionSize.Height - y - 3);
				m = MoveDirection.Right;
			}
			else
			{
				v = new Vector2(location.X-5,location.Y+this.CollisionSize.Height - y - 3);
				m = MoveDirection.Left;
			}
			
			// A 14x7 one-way step is built, passable in the direction of travel.
			new OneWayObject(SpriteTexture.Device, SpriteTexture.FilePath + "stair.tga", new Size(14,h), v, m);
			blocks--;
			
		}
		
		public override LemmingType Type 
		{
			get 
			{
				return LemmingType.Builder;
			}
		}
		
		private void CheckIfWalker()
		{
			if (curLength > this.maxLength)
				Die(DeathBy.ToWalker);
		}
		
		protected override void AdvanceFrame()
		{
			// toWalker is set by a leftward wall hit in CheckBuilderCollision.
			if (this.toWalker)
				this.Die(DeathBy.ToWalker);
			
			if (MoveDirX == MoveDirection.Right)
			{
				// Facing right, the column cycles 0..27 and wraps to 0. Facing left, it counts
				// down and wraps to 27. OnColumnChanged watches for exactly these wraps.
				if (Column+1 >= this.NumberSpritesCol)
					Column = 0;
				else
					Column++;
			}
			else if (this.MoveDirX == MoveDirection.Left || tempDirX == MoveDirection.Left)
			{
				if (Column == 0)
					Column = NumberSpritesCol-1;
				else
					Column--;
			}
		}

				
		protected override void OnMoveDirectionXChanged(MoveDirectionEventArgs e)
		{
			base.OnMoveDirectionXChanged (e);
			
			// Right uses the plain sheet at offset 0. Any other direction uses the flipped sheet
			// shifted 7 pixels left.
			if (this.MoveDirX == MoveDirection.Right)
			{
				this.tex = buildTexture;
				XPixelOffset = 0;
			}
			else
			{
				this.XPixelOffset = -7;
				this.tex = flippedBuildTexture;
			}
		}
		
		/// <summary>
		/// Left empty with no base call, so the base flipping does nothing. Textures are swapped in
		/// OnMoveDirectionXChanged instead.
		/// </summary>
		public override void FlipTexture()
		{
			
		}
		
		protected override void OnDeath(DieEventArgs e)
		{		
			// Several paths call Die, so this guard makes the conversion happen only once.
			if (this.dead)
				return;
			
			Console.WriteLine("DEAD");
			
			
			this.dead = true;
			if (e.DeathBy == DeathBy.ToWalker)
			{
				Vector2 v = CalculateUpPos();
				// The position is moved only when CalculateUpPos returns something other than
				// Vector2.Empty.
				if (v != Vector2.Empty)
					this.LocationNoEvent = v;
				this.MoveDirX = tempDirX;
			}
			base.OnDeath (e);
		}
		
		private void Builder_MoveDirectionXChanged(object sender, MoveDirectionEventArgs e)
		{
			Die(DeathBy.ToWalker);
		}

	}
}
