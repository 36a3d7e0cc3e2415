using System;
using System.Drawing;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace Mellings
{
	/// <summary>
	/// Represents a Lemming.
	/// </summary>
	public abstract class Melling : AnimatedSprite
	{
		/// <summary>
		/// The return value of this method is the CollisionPoints that are checked when the lemming is doing horizontal
		/// collision detection.  If the lemming is doing anything that touches vertical collision detection, then return
		/// and empty array of points.
		/// </summary>
		public virtual Point[] CollisionPointsHorizontal
		{
			// The horizontal and vertical sets never overlap. Horizontal points exist only while
			// moving sideways with no vertical motion; otherwise the foot point goes to the
			// vertical check.
			get
			{
				Point[] points;
				if( MoveDirY != MoveDirection.None )
				{
					points = new Point[0];
				}
				else if( MoveDirX == MoveDirection.None )
				{
					points = new Point[0];
				}
				else
				{
					// Callers get a copy, so changing the array cannot alter the cached column.
					points = (Point[])middleColumn.Clone();
				}
				return points;
			}
		}

		/// <summary>
		/// The return value of this method is the CollisionPoints that are checked when the lemming is doing vertical collision
		/// detection.  If the method does anything else that uses horizontal collision detection, (like stairs), then return
		/// an empty array of points.
		/// </summary>
		public virtual Point[] CollisionPointsVertical
		{
			get
			{
				Point[] points;
				// Standing still or moving vertically uses the single foot point; only sideways
				// motion without vertical motion returns none.
				if( MoveDirY != MoveDirection.None || MoveDirX == MoveDirection.None )
				{
					points = bottomMiddle;
				}
				else
				{
					points = new Point[0];
				}
				return (Point[])points.Clone();
			}
		}

		/// <summary>
		/// The collision points at which this melling is considered part of horizontal stairs.
		/// No points are returned while the melling moves vertically or does not move horizontally.
		/// </summary>
		public Point[] CollisionPointsHorizontalStairs
		{
			// Same rule as CollisionPointsHorizontal, but not virtual, so subclass overrides of
			// that property leave this one unchanged.
			get
			{
				Point[] points;
				if( MoveDirY != MoveDirection.None )
				{
					points = new Point[0];
				}
				else if( MoveDirX == MoveDirection.None )
				{
					points = new Point[0];
				}
				else
				{
					points = (Point[])middleColumn.Clone();
				}
				return points;
			}
		}

		/// <summary>
		/// The fake height the melling has fallen.
		/// </summary>
		public abstract float FallHeight{ get; set;}
		#region Construction

		/// <summary>
		/// Initializes a Melling from the other melling.
		/// </summary>
		/// <param name="s"></param>
		protected Melling( Melling s ):this( s, (SpriteTexture)s.tex.Clone(), s.NumberSpritesRow, s.NumberSpritesCol ){}

		/// <summary>
		/// Initializes a melling from the other melling with the stipulation that they
		/// share a similar spritetexture.
		/// </summary>
		protected Melling( Melling s, SpriteTexture t ):this( s, t, s.NumberSpritesRow, s.NumberSpritesCol ){}

		/// <summary>
		/// Initialized melling from the other melling with the stipulation that its row and colun numbers
		/// don't change.
		/// </summary>
		protected Melling( Melling s, SpriteTexture t, int numRows, int numCols ):this( s, t, numRows, numCols, s.RenderSize ){}

		/// <summary>
		/// Initiailzed a melling from the other melling with the stipulation that it have a unique rendersize.
		/// </summary>
		protected Melling( Melling s, SpriteTexture t, int numRows, int numCols, Size renderSize ):this( s, t, numRows, numCols, renderSize, renderSize){}

		/// <summary>
		/// Initialize a melling from the other melling with the stipulationthat it have a unique collision size.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="t"></param>
		/// <param name="numRows"></param>
		/// <param name="numCols"></param>
		/// <param name="renderSize"></param>
		protected Melling( Melling s, SpriteTexture t, int numRows, int numCols, Size collisionSize, Size renderSize )
			:this( t, numRows, numCols, collisionSize, renderSize, s.WorldTransform, s.Device )
		{
			// Every copy constructor ends here, so a type change keeps place, direction, fall
			// height, flags and the explosion countdown. The one-argument form clones the texture
			// because FlipTexture disposes the texture it replaces.
			location = s.Location;
			MoveDirY = s.MoveDirY;
			MoveDirX = s.MoveDirX;
			tempDirX = s.tempDirX;
			z = s.FallHeight;
			isFloater = s.isFloater;
			isExploding = s.isExploding;
			msLeft = s.msLeft;
			// Goes through the setter: a true value swaps in the fall texture now and stores the
			// new melling's own texture for SwitchBack.
			IsFallingFar = s.IsFallingFar;
		}

		#endregion

		#region Members

		private Melling( SpriteTexture t, int numRows, int numCols, Size collSize, Size renderSize, Transform worldTransform, Device device )
			: base( t,device, numRows, numCols, renderSize, worldTransform )
		{
			tex = t;
			collisionSize = collSize;
			sprite = new Sprite( t.Device );
			Initialize();
		}

		public Melling( SpriteTexture texture, Device device, int rows, int cols, Size renderSize, Transform worldTrans )
			: base( texture, device, rows, cols, renderSize, worldTrans )
		{
			this.collisionSize = renderSize;
			this.tex = texture;
			this.sprite = new Sprite( device );
			Initialize();
		}

		public Melling( String fileName, Device device, int rows, int cols, Size renderSize, Transform worldTrans )
			: base( fileName,device, rows, cols, renderSize, worldTrans )
		{
			this.sprite = new Sprite( device );
			try
			{
				// Any failure, whether loading or the cast, surfaces as one Exception naming the
				// file.
				this.tex = (SpriteTexture)TextureLoader.FromFile( device, fileName );
			}
			catch( Exception )
			{
				throw new Exception( "Failed to load texture for animated sprite.  Invalid filename: " + fileName );
			}
			this.collisionSize = renderSize;
			Initialize();
		}

		/// <summary>
		/// Fills the collision points (offsets from Location within CollisionSize) and the managers.
		/// </summary>
		private void Initialize()
		{
			// The managers are captured here, so a melling keeps the ones that were current when
			// it was built.
			mm = ModelManager.Singleton;
			cd = CollisionDetector.Singleton;
			// collisionSize must be set before this runs. Example for 32x39: mid 16, foot point
			// (16, 38), middleColumn 39 points at X 16, middleColumnGroup 117 points at X 15 to
			// 17, semiMiddleColumn Y 19 to 37, semiMiddleRow X 8 to 23 on row 38.
			int w = collisionSize.Width, h = collisionSize.Height, mid = w / 2;
			bottomMiddle = new Point[] { new Point( mid, h - 1 ) };
			middleColumn = new Point[h];
			middleColumnGroup = new Point[h * 3];
			semiMiddleColumn = new Point[h / 2];
			rightPoints = new Point[h];
			leftPoints = new Point[h];
			for( int y = 0; y < h; y++ )
			{
				middleColumn[y] = new Point( mid, y );
				for( int i = 0; i < 3; i++ )
				{
					middleColumnGroup[y * 3 + i] = new Point( mid - 1 + i, y );
				}
				if( y < h / 2 )
				{
					semiMiddleColumn[y] = new Point( mid, h / 2 + y );
				}
				rightPoints[y] = new Point( w - 1, y );
				leftPoints[y] = new Point( 0, y );
			}
			semiMiddleRow = new Point[w / 2];
			bottomPoints = new Point[w];
			topPoints = new Point[w];
			for( int x = 0; x < w; x++ )
			{
				if( x < w / 2 )
				{
					semiMiddleRow[x] = new Point( w / 4 + x, h - 1 );
				}
				bottomPoints[x] = new Point( x, h - 1 );
				topPoints[x] = new Point( x, 0 );
			}
		}

		/// <summary>
		/// Validates sprite information.
		/// </summary>
		private void ValidateParameters()
		{
			if( RenderSize.Height < 5 || RenderSize.Width < 5 )
			{
				throw new Exception( "A newly created animated sprite's render size seems unreasonable: " + RenderSize.ToString() );
			}
			if( collisionSize.Height < 5 || collisionSize.Width < 5 )
			{
				throw new Exception( "A newly created sprite's collision size seems unreasonable: " + collisionSize.ToString() );
			}
			if( tex == null )
			{
				throw new Exception( "A sprite was created with null texture.  Don't do this." );
			}
		}

		/// <summary>
		/// Disposes of this object.  The static / class scope texture manager is disposed of second.
		/// </summary>
		public override void Dispose()
		{
			if( sprite != null )
			{
				sprite.Dispose();
			}
			Device = null;
			tex = null;
		}

		#region Collision Stuff
		/// <summary>
		/// The rectangle that is the total melling's intended region of occupation.
		/// </summary>
		public override Rectangle Rectangle
		{
			get
			{
				// Uses the collision size, not the render size, with the location truncated.
				return new Rectangle( (int)Location.X, (int)Location.Y, CollisionSize.Width, CollisionSize.Height );
			}
		}

		/// <summary>
		/// The rectangle that covers the right half of the melling.
		/// </summary>
		public Rectangle RightRect
		{
			get
			{
				// For width 32, the right half starts 16 pixels in and is 16 wide.
				return new Rectangle( (int)Location.X + CollisionSize.Width / 2, (int)Location.Y, CollisionSize.Width / 2, CollisionSize.Height );
			}
		}
		
		/// <summary>
		/// The rectangle that covers the left side of the melling.
		/// </summary>
		public Rectangle LeftRect
		{
			get
			{
				return new Rectangle( (int)Location.X, (int)Location.Y, CollisionSize.Width / 2, CollisionSize.Height); 
			}
		}
		#endregion

		/// <summary>
		/// Draws the melling.
		/// </summary>
		protected override void OnDraw( EventArgs e )
		{
			sprite.Begin( SpriteFlags.AlphaBlend );
			if( tex != null )
			{
				lock( tex )
				{
					// Lines up the bottoms of the render and collision boxes: collision height 39
					// and render height 50 draw the sprite 11 pixels higher.
					int fixHeightDiff = collisionSize.Height - RenderSize.Height;
					// Frames sit in one strip, so render width 32 at column 3 reads source X 96.
					Rectangle useSource = new Rectangle( RenderSize.Width * Column,0, RenderSize.Width,RenderSize.Height );
					int fixFallingDisplay = 0;
					if( IsFalling ) { fixFallingDisplay = -2;}
					sprite.Draw( tex, useSource,new Vector3(),
						new Vector3( Location.X + fixFallingDisplay + WorldTransform.X + xPixelOffset,Location.Y + WorldTransform.Y + fixHeightDiff + yPixelOffset, 0 ), Color.White );
				}
			}
			sprite.End();
			if( isExploding )
			{
				// Prints one decimal, so 2340 ms left shows "2.3".
				double secsLeft = msLeft / 1000.0f;
				String printed = String.Format( "{0:0.0}", secsLeft );
				// explodeFont is static and set only by InitializeFont, which must run before any
				// exploding melling draws.
				explodeFont.DrawText( null, printed, 
					new Rectangle( (int)Location.X + (int)mm.WorldTransform.X, (int)Location.Y - 12 + (int)mm.WorldTransform.Y, RenderSize.Width, 12 ), 
					DrawTextFormat.Center, Color.Blue );

			}
		}

		/// <summary>
		/// Reverses the move direction on the x axis.
		/// </summary>
		protected void ReverseMoveDirection()
		{
			// Changes direction only and leaves the texture as it is, unlike TurnAround. None
			// stays None.
			if( MoveDirX == MoveDirection.Right )
			{
				MoveDirX = MoveDirection.Left;
			}
			else if( MoveDirX == MoveDirection.Left )
			{
				MoveDirX = MoveDirection.Right;
			}
		}

		public Point Center
		{
			get
			{
				Rectangle rec = Rectangle;
				return new Point( rec.Left + rec.Width / 2, rec.Top + rec.Height / 2 );
			}
		}

		#region Collision Detection
		/// <summary>
		/// To String.  This method should produce the class name.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Type.ToString();
		}
		/// <summary>
		/// Handles collision vertical collision detection.  Checks if this melling is falling and what to do about it.
		/// </summary>
		/// <param name="c"></param>
		/// <param name="maxPixelSlope"></param>
		/// <param name="e"></param>
		protected virtual void HandleVertCollDetection( CollisionDetector c, int maxPixelSlope, MovingEventArgs e )
		{
			//Don't do anything if you are moving left or right.
			if ( MoveDirX != MoveDirection.None )
			{
				// Sideways motion is left to horizontal detection.
				return;
			}
            if( CollisionDetector.Singleton.CheckCollisionVertical( this, e.NewLocation ) )
			{
				if( MoveDirY == MoveDirection.Down )
				{
					MoveDirY = MoveDirection.None;
					// Landing from above safeFallHeight kills; otherwise the fall height resets. A
					// death leaves z as it was.
					if( z > safeFallHeight )
					{
						OnDeath( new DieEventArgs( DeathBy.Falling ) );
					}
					else
					{
						z = 0;
					}
				}
				else if( MoveDirY == MoveDirection.Up )
				{
					// Hitting something while rising turns the melling to fall.
					MoveDirY = MoveDirection.Down;
				}
				// The blocked move is cancelled whatever the direction.
				e.Cancel = true;
			}
			else
			{
				// not colliding vertically
				MoveDirY = MoveDirection.Down;
				// Free fall adds this frame's increment to the fall height; passing the
				// back-buffer height plus 20 counts as leaving the screen.
				z += LastFallIncrement;
				if ( z > ( Form1.BackBufferHeight + 20 ) )
				{
					Die( DeathBy.Offscreen );
				}
			}
		}
		
		/// <summary>
		/// Handles the generic melling collision detection.
		/// </summary>
		/// <param name="c"></param>
		/// <param name="maxPixelSlope"></param>
		/// <param name="e"></param>
		public abstract void HandleCollDetection( CollisionDetector c, int maxPixelSlope, MovingEventArgs e );
		#endregion
		/// <summary>
		/// Returns the calculated up position.
		/// </summary>
		/// <returns></returns>
		public Vector2 CalculateUpPos()
		{
            return cd.CalculateUpPos( this );
		}

		/// <summary>
		/// Fixes the bottom mid of the feet.
		/// </summary>
		/// <returns></returns>
		public Vector2 FixFeet()
		{
            return cd.CheckFeetPos( this, this.bottomMiddle );
		}

		/// <summary>
		/// Flips the melling's texture horizontally.
		/// </summary>
		public virtual void FlipTexture()
		{
			SpriteTexture flippedTexture = tex;
			// The flipped copy is made before the old texture is disposed, so tex must not be
			// shared with another melling.
			tex = tex.HorizontalFlip();
			flippedTexture.Dispose();
		}

		/// <summary>
		/// Changes the movement direction for the melling.
		/// </summary>
		public void TurnAround()
		{
			// A melling with no horizontal direction is neither turned nor flipped.
			if( MoveDirX == MoveDirection.Right )
			{
				this.MoveDirX = MoveDirection.Left;
				FlipTexture();
			}
			else if( MoveDirX == MoveDirection.Left )
			{
				this.MoveDirX = MoveDirection.Right;
				FlipTexture();
			}
		}

		/// <summary>
		/// Kills the melling.
		/// </summary>
		public void Die( DeathBy death )
		{
			OnDeath( new DieEventArgs( death ) );
		}

		/// <summary>
		/// Occurs when the lemming dies.
		/// </summary>
		public event DieEventHandler Death;

		/// <summary>
		/// Handles the death event.
		/// </summary>
		protected virtual void OnDeath( DieEventArgs e )
		{
			// Without a Death subscriber nothing happens: dead stays false and the melling keeps
			// updating.
			if( Death != null )
			{
				dead = true;
				// A melling paused by Pause(double) gets its stored direction back before handlers
				// see it.
				if( paused )
				{
					MoveDirX = tempDirX;
				}
				Death( this, e );
			}
		}

		/// <summary>
		/// Handles the move direction x change event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMoveDirectionXChanged( MoveDirectionEventArgs e )
		{
			base.OnMoveDirectionXChanged(e);
		}

		/// <summary>
		/// Advances the move direction.
		/// </summary>
		protected override void AdvanceFrame()
		{
			// tempDirX counts too, so a paused melling keeps animating in its stored direction.
			// With 20 columns, right wraps 19 to 0 and left wraps 0 to 19; with neither direction
			// the frame holds.
			if( MoveDirX == MoveDirection.Right || tempDirX == MoveDirection.Right )
			{
				if( ( Column + 1 ) >= NumberSpritesCol )
				{
					Column = 0;
				}
				else
				{
					Column = Column + 1;
				}
			}
			else if( (MoveDirX == MoveDirection.Left) || tempDirX == MoveDirection.Left)
			{
                if( Column == 0 )
                {
                    Column = NumberSpritesCol - 1;
                }
                else
                {
                    Column = Column - 1;
                }
			}
		}
		/// <summary>
		/// Handles updating for the melling.
		/// </summary>
		/// <param name="lastTime"></param>
		public override void Update( float lastTime )
		{
			if( dead ) { return; }
			// lastTime is in seconds: the 5000 ms countdown loses 20 ms on a 0.02-second frame.
			if( IsExploding )
			{
				msLeft -= lastTime * 1000;
				if( msLeft <= 0 )
				{
					Die( DeathBy.Explosion );
					return;
				}
			}

			// Above 2 means falling and above 20 means falling far; at 2 or less both clear.
			// Between the two thresholds IsFallingFar keeps its earlier value.
			if( z > 2 )
			{
				IsFalling = true;
				if( z > 20 )
				{
					IsFallingFar = true;
				}
			}
			else
			{
				IsFallingFar = false;
				IsFalling = false;
			}
			// -1 means not ovating and updates normally. A positive value counts down in seconds.
			// At zero or below, other than -1, the base update stops and the melling freezes.
			if( isOvating == -1 )
			{
				base.Update( lastTime );
			}
			else if ( isOvating > 0 )
			{
				isOvating -= lastTime;
				base.Update( lastTime );
			}
		}
		/// <summary>
		/// Pauses a melling for a given amount of time.
		/// </summary>
		public void Pause( double time )
		{
			// time is in milliseconds. The direction is parked in tempDirX and restored on the
			// timer's first tick.
			paused = true;
			tempDirX = MoveDirX;
			MoveDirX = MoveDirection.None;
			System.Timers.Timer t = new System.Timers.Timer( time );
			t.Start();
			t.Elapsed += new System.Timers.ElapsedEventHandler( t_Elapsed );
		}

		/// <summary>
		/// Ends the pause and restores the stored direction.
		/// </summary>
		private void t_Elapsed( object sender, System.Timers.ElapsedEventArgs e )
		{
			System.Timers.Timer t = (System.Timers.Timer)sender;
			t.Stop();
			t.Dispose();
			MoveDirX = tempDirX;
			paused = false;
		}

		/// <summary>
		/// Switches back to usual flow of animaiton.
		/// </summary>
		private void SwitchBack()
		{
			// Restores what the last SwitchAndStore saved. Only one state is kept, so two switches
			// in a row lose the first.
			tex = oldInfo.Texture;
			this.NumberSpritesCol = oldInfo.NumCols;
			this.NumberSpritesRow = oldInfo.NumRows;
			RenderSize = oldInfo.RenderSize;
			SecondsPerFrame = oldInfo.SecondsPerFrame;
			ResetFrame();
		}

		/// <summary>
		/// When set to true, the lemmings animation falling far image is set. When set
		/// to false, the backup is restored.
		/// </summary>
		public bool IsFallingFar
		{
			set
			{
				// Acts only on a change. The fall look is one row of 6 frames, 35x45, at 0.08
				// seconds per frame.
				if( isFallingFar != value )
				{
					isFallingFar = value;
					if( value )
					{
						SwitchAndStore( Walker.FallTexture, 1, 6, new Size( 35, 45 ), .08f );
					}
					else
					{
						SwitchBack();
					}
				}
			}
			get
			{
				return isFallingFar;
			}
		}

		/// <summary>
		/// True if this lemming is falling.
		/// </summary>
		public bool IsFalling
		{
			get
			{
				return isFalling;
			}
			set
			{
				if( isFalling != value )
				{
					this.isFalling = value;
				}
			}
		}

		#region ACTIONS------------------------------------------------------------------------------
		/// <summary>
		/// Changes to a lemming type for ACTION labels.  Returns null if type is unknown.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public virtual Melling ToLemmingType( LemmingType type )
		{
			SpriteTexture t = null;
			// A null texture is only logged.
			if( tex == null )
			{
				Console.WriteLine( "ATTEMPT TO COPY NULL TEXTURE" );
			}
			if( type == LemmingType.Stopper )
			{
				if( MoveDirX == MoveDirection.Left )
				{
					t = Walker.Texture;
				}
				else
				{
					Console.WriteLine( "ATTEMPTING CHAGNE TO DIGGER" );
					t = Walker.Texture;
				}
			}
			else if( type == LemmingType.Plower )
			{
				// do nothing.  Since plowers have non-conformal text.
			}
			else
			{
				t = Walker.Texture;
			}
			switch( type )
			{
				case LemmingType.Digger:
					return new Digger( this, t );
				case LemmingType.Plower:
					// Fifteen frames of 32 pixels make the 480-pixel texture. When facing left,
					// the flipped copy replaces it and the unflipped one is disposed.
					t = new SpriteTexture( Device, Mellings.SpriteTexture.BasherPath, new Size( 480, 48 ));
					if( MoveDirX == MoveDirection.Left )
					{
						SpriteTexture temp = t.HorizontalFlip();
						t.Dispose();
						t = temp;
					}
					return new Plower( this, t, 1, 15, new Size( 32, 39 ), new Size( 32, 50 ), 4 );
				case LemmingType.Walker:
					System.Console.WriteLine("CHANGE TO WALKER");
					t = Walker.Texture;
					// Facing left picks the pre-flipped walker texture, 20 frames at 32x39.
					if( MoveDirX == MoveDirection.Left )
					{
						t = Walker.FlippedTexture;
					}
					return new Walker( this, t, 1, 20, new Size(32,39));
				case LemmingType.Ocra:
					return new Ocra( this,t );
				case LemmingType.Stopper:
					return new Stopper( this, t );
				case LemmingType.Floater:
					return new Floater( this, t );
				case LemmingType.Ovater:
					return new Ovater( this, t );
				case LemmingType.Builder:
					return new Builder( this, t );
				case LemmingType.Flame:
				// Flame and any other value give null, which HandleMellingChange treats as no
				// change.
				default:
					return null;
			}
		}
		#endregion

		/// <summary>
		/// Updates this melling.
		/// </summary>
		public override void Update()
		{
			if( dead ) { return; }
			
			base.Update ();
		}
		/// <summary>
		/// The direction left seconds this melling
		/// has left to be an ovater.
		/// </summary>
		public float IsOvating
		{
			get { return isOvating; }
			set { isOvating = value;}
		}

		/// <summary>
		/// The LemmingType.  This should never return lemming type flaming unless
		/// it is indeed flaming.
		/// </summary>
		public virtual LemmingType Type
		{
			get
			{
				return LemmingType.Walker;
			}
		}

		/// <summary>
		/// When true, the lemming is toggled to be a floater.
		/// </summary>
		public bool IsFloater
		{
			get
			{
				return isFloater;
			}
			set
			{
				this.isFloater = value;
			}
		}
		
		/// <summary>
		/// The y pixel offset from the centerish position that the melling is displayed.
		/// </summary>
		protected float YPixelOffset
		{
			get
			{
				return yPixelOffset;
			}
			set
			{
				yPixelOffset = value;
			}
		}
        /// <summary>
        /// Used to set pixel offset when walking up stairs.
        /// </summary>
        protected int XPixelOffset
        {
            get
            {
                return xPixelOffset;
            }
            set
            {
                xPixelOffset = value;
            }
        }

        /// <summary>
        /// When set to true, indicated that the lemming walker has collided with
        /// another lemming during the most recent call to HandleCollisionDetection.
        /// </summary>
        public bool HasCollided
        {
            get
            {
                return this.hasCollided;
            }
            set
            {
                this.hasCollided = value;
            }
        }

		/// <summary>
		/// When set to true, this explosion counter starts counting down.
		/// When this melling is done being an explosion it gets the die method
		/// with the Exploding message.
		/// </summary>
		public bool IsExploding
		{
			get
			{
				return isExploding;
			}
			set
			{
				// One-way: false is ignored, and the countdown continues from the remaining msLeft
				// rather than restarting.
				if( value && !isExploding )
				{
					isExploding = true;
				}
			}
		}

		/// <summary>
		/// Initializes a melling class's explode counter.
		/// </summary>
		public static void InitializeFont( Device device )
		{
			System.Drawing.Font f = new System.Drawing.Font( "Arial", 8, FontStyle.Bold ); 
			explodeFont = new Microsoft.DirectX.Direct3D.Font( device, f );
		}

		protected Microsoft.DirectX.Direct3D.Font ExplodeFont
		{
			get
			{
				return explodeFont;
			}
		}

		/// <summary>
		/// The size of the collision for the sprite.
		/// </summary>
		protected Size CollisionSize
		{
			get
			{
				return collisionSize;
			}
		}

		/// <summary>
		/// The milliseconds left on the melling to go to explosion stuff.
		/// </summary>
		protected double MSLeft
		{
			get
			{
				return msLeft;
			}
		}

		/// <summary>
		/// The temporary direction.
		/// </summary>
		public MoveDirection TempDirX
		{
			get
			{
				return tempDirX;
			}
		}
		#endregion

        #region ChangeType Part 2: The reckoning
        /// <summary>
        /// Tells the lemming to temporarily store it's current texture and use the next one.
        /// </summary>
        /// <param name="newTexture"></param>
        /// <param name="numRows"></param>
        /// <param name="numCols"></param>
        /// <param name="renderSize"></param>
        /// <param name="secsPerFrame"></param>
        protected void SwitchAndStore( SpriteTexture newTexture, int numRows, int numCols, Size renderSize, float secsPerFrame )
		{
			oldInfo = new TempSpriteInfo( tex, this.NumberSpritesRow, this.NumberSpritesCol, this.RenderSize, 
				this.SecondsPerFrame );
			tex = newTexture;
			this.NumberSpritesCol = numCols;
			this.NumberSpritesRow = numRows;
			RenderSize = renderSize;
			SecondsPerFrame = secsPerFrame;
			ResetFrame();
		}
		#endregion

        #region Ovating
		/// <summary>
		/// Increments lastfallincrement for the amount of time elapsed.
		/// </summary>
		/// <param name="elapsedTime"></param>
		protected void HandleVerticalFall( float elapsedTime )
		{
			if( this.MoveDirY == MoveDirection.Down )
			{
				// The increment grows every falling frame, so the fall speeds up: moveSpeedY 100
				// at 0.02 seconds per frame gives 2, 4, 6. Rising shrinks it; otherwise it resets
				// to 0.
				lastFallIncrement += elapsedTime * moveSpeedY;
			}
			else if( this.MoveDirY == MoveDirection.Up )
			{
				lastFallIncrement -= elapsedTime * moveSpeedY;
			}
			else
			{
				lastFallIncrement = 0;
			}
		}
        #endregion

        #region My temp sprite stuff 
		/// <summary>
		/// A snapshot for SwitchBack; the texture is held by reference, not copied.
		/// </summary>
		private struct TempSpriteInfo
		{
			private int numRows; private int numCols; private Size renderSize; private SpriteTexture t; private float secondsPerFrame;
			public TempSpriteInfo( SpriteTexture t, int numRows, int numCols, Size renderSize, float secondsPerFrame )
			{
				this.secondsPerFrame = secondsPerFrame;
				this.t = t;
				this.renderSize = renderSize;
				this.numRows = numRows;
				this.numCols = numCols;
			}
			public float SecondsPerFrame
			{
				get { return secondsPerFrame;}
			}
			public Size RenderSize
			{
				get { return renderSize;}
			}
			public SpriteTexture Texture
			{
				get{ return t;}
			}
			public int NumRows
			{
				get{ return numRows;}
			}
			public int NumCols
			{
				get{ return numCols;}
			}
		}
		#endregion
		#region Members
		private static Microsoft.DirectX.Direct3D.Font explodeFont = null;
		private ModelManager mm;
		private CollisionDetector cd;
		protected MoveDirection tempDirX;
		protected MoveDirection tempDirY;
		protected bool dead = false;
		private float yPixelOffset = 0;
        private bool isFloater = false;
		private bool isFalling = false;
		private bool isExploding = false;
		/// <summary>
		/// Explosion countdown in milliseconds, 5 seconds.
		/// </summary>
		private double msLeft = 5000;
		/// <summary>
		/// These are collision points for given directions;
		/// </summary>
		protected System.Drawing.Point[] rightPoints;
		protected System.Drawing.Point[] leftPoints;
		protected System.Drawing.Point[] bottomPoints;
		protected System.Drawing.Point[] topPoints;
		/// <summary>
		/// These are "special" collision points for some types of melling movements.
		/// </summary>
		protected System.Drawing.Point[] bottomMiddle;
		protected System.Drawing.Point[] middleColumn;
		protected System.Drawing.Point[] middleColumnGroup;
		protected System.Drawing.Point[] semiMiddleColumn;
		protected System.Drawing.Point[] semiMiddleRow;
        /// <summary>
        /// Used to fix orientation when climbing stairs.
        /// </summary>
        int xPixelOffset = 0;
        ///<summary>
        ///When set to true, indicates that the lemming has collided.
        ///</summary>
        bool hasCollided = false;
        ///<summary>
        ///The size of the collision rectangle for the sprite.
        ///</summary>
		Size collisionSize;
		/// <summary>
		/// The fake height of the melling.
		/// </summary>
		protected float z;
		System.Timers.Timer exploderTimer = null;
		/// <summary>
		/// -1 is the not-ovating value that Update checks for.
		/// </summary>
		private float isOvating = -1;
		/// <summary>
		/// Compared with z on landing, so a fall of more than 125 kills.
		/// </summary>
		protected float safeFallHeight = 125;
		private bool paused = false;
		private bool isFallingFar = false;
		private TempSpriteInfo oldInfo;
		#endregion
    }
}
