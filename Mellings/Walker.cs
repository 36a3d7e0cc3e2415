using System;
using System.Drawing;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Diagnostics;

namespace Mellings
{
	/// <summary>
	/// Represents a walking melling.
	/// </summary>
	public class Walker : Melling
	{
		/// <summary>
		/// When set to true, begins tracing messages using the Console.WriteLine method.
		/// </summary>
		public bool Trace
		{
			get
			{
				return trace;
			}
			set
			{
				// Update switches tracing off by itself after seven updates, and traceSteps is
				// never reset, so setting Trace again later turns off on the next update.
				if( value )
				{
					Console.WriteLine( "Beginning trace." );
				}
				trace = value;
			}
		}
		/// <summary>
		/// The fake height the walker has fallen.
		/// </summary>
		public override float FallHeight
        {
            get
            {
                return z;
            }
            set
            {
                this.z = value;
            }
        }
        #region Members
        private bool trace = false;
        private int traceSteps = 0;
        //True when this melling has collided with another mellign
        private bool hasCollided = false;
        private bool isFloating = false;
        /// <summary>
        /// A floater starts floating once z, the height fallen, passes this value.
        /// </summary>
        private float floatHeight = 5;
        private float lastFootFixPos = 0;
        #endregion

        #region Construction
		/// <summary>
		/// Constructs a walker sprite from the walker sprite.
		/// </summary>
		/// <param name="s"></param>
		protected Walker( Melling s, SpriteTexture t ):base( s, t )
		{
			// The static textures come from CreateTexture; a walker built before it has a null
			// tex, which OnDraw skips.
			if( MoveDirX == MoveDirection.Left )
			{
				tex = flippedWalkerTexture;
			}
			else
			{ 
				tex = walkerTexture;
			}
		}

		/// <summary>
		/// To String
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			if( IsFloater )
			{
				return "Floater";
			}
			return "Walker";
		}
		/// <summary>
		/// The collision matrices for all walker melling instances.
		/// </summary>
		public static ArrayList WalkerCollMatrices
		{
			get { return walkerCollMatrices;}
		}

		/// <summary>
		/// The sprite texture used for the walker sprite.
		/// </summary>
		public static SpriteTexture Texture
		{
			get{ return walkerTexture;}
		}
		/// <summary>
		/// The flipped walker texture.
		/// </summary>
		public static SpriteTexture FlippedTexture
		{
			get { return flippedWalkerTexture;}
		}
		/// <summary>
		/// The fall texture used by walker class
		/// </summary>
		public static SpriteTexture FallTexture
		{
			get{ return fallTexture;}
		}
		/// <summary>
		/// The splat texture used by walker class.
		/// </summary>
		public static SpriteTexture SplatTexture
		{
			get { return splatTexture;}
		}
		/// <summary>
		/// Creates the textures for the walker sprites.
		/// </summary>
		public static void CreateTexture( Device device )
		{
			// Digger and Stopper textures are loaded here too, so this must run before any of
			// those is made.
			Digger.CreateTexture( device );
			Stopper.CreateTexture( device );

			// The strip holds 20 frames of 32 px: 20 × 32 = 640, as Create's 1 row × 20 columns
			// expects.
			walkerTexture = new SpriteTexture( device, SpriteTexture.FilePath + "Sprites\\walker.tga", new Size( 640, 41 ) );
			walkerTexture.DisposableTexture = false;
			Walker.staticSprite = new Sprite( device );
			// The flipped copy is made from walkerTexture, so it must come after it.
			flippedWalkerTexture = walkerTexture.HorizontalFlip();
			flippedWalkerTexture.DisposableTexture = false;
			// 13 frames × 32 px = 416, as CreateSplatter cuts it.
			splatTexture = new SpriteTexture( device, SpriteTexture.FilePath + "Sprites\\splatter.tga", new Size( 416, 45 ) );
			splatTexture.DisposableTexture = false;
			fallTexture = new SpriteTexture( device, SpriteTexture.FilePath + "Sprites\\faller.tga", new Size( 210, 45 ) );
			fallTexture.DisposableTexture = false;
		}
		
		/// <summary>
		/// Toggles the texture for a walker.
		/// </summary>
		public override void FlipTexture()
		{
			if( MoveDirX == MoveDirection.Left )
			{
				tex = Walker.FlippedTexture;
			}
			else
			{
				tex = Walker.Texture;
			}
		}

		/// <summary>
		/// Creates a walker at the given point.
		/// </summary>
		/// <param name="device"></param>
		public static Walker Create( Point p, Device device )
		{
			Walker newWalker = new Walker( Texture, device, 1, 20, new Size( 32, 39 ), ModelManager.Singleton.WorldTransform ); 
			newWalker.Location = new Vector2( p.X, p.Y );
			return newWalker;
		}

		/// <summary>
		/// Creates a walker "hard-coded" splatter.
		/// </summary>
		/// <param name="p"></param>
		/// <param name="device"></param>
		public static AnimatedSprite CreateSplatter( Point p, Device device )
		{
			AnimatedSprite splatter = new AnimatedSprite( splatTexture, device, 1, 13, new Size( 32,45 ), ModelManager.Singleton.WorldTransform );
			// 13 frames at 0.063 s take about 0.82 s.
			splatter.SecondsPerFrame = 0.063f;
			splatter.Column = 0;
            splatter.MoveDirY = MoveDirection.Down;
            splatter.MoveSpeedY = 40;
            splatter.PointLocationNoEvent = new Point( p.X, p.Y - 4 );
			return splatter;
		}

		/// <summary>
		/// Constructes a walker melling.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="t"></param>
		/// <param name="numRows"></param>
		/// <param name="numCols"></param>
		/// <param name="renderSize"></param>
		public Walker( Melling s, SpriteTexture t, int numRows, int numCols, Size renderSize ):base( s, t, numRows, numCols, renderSize )
		{
			if( MoveDirX == MoveDirection.Left )
			{
				tex = flippedWalkerTexture;
			}
			else
			{ 
				tex = walkerTexture;
			}
		}
		/// <summary>
		/// Constructs a walker sprite from the supplied texture and device.
		/// </summary>
		/// <param name="texture"></param>
		/// <param name="device"></param>
		public Walker( SpriteTexture texture, Device device, int rows, int cols, Size sizeInTex, Transform worldTrans )
			:base( texture, device, rows, cols, sizeInTex, worldTrans )
		{
			if( MoveDirX == MoveDirection.Left )
			{
				tex = flippedWalkerTexture;
			}
			else
			{
				tex = walkerTexture;
			}
		}
		/// <summary>
		/// Constructs a walker sprite from the supplied file name and device.
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="device"></param>
		private Walker( String fileName, Device device, int rows, int cols, Size sizeInTex, Transform worldTrans )
			:base( fileName, device, rows, cols, sizeInTex, worldTrans )
		{
			if( MoveDirX == MoveDirection.Left )
			{
				tex = flippedWalkerTexture;
			}
			else
			{
				tex = walkerTexture;
			}
		}
        #endregion
        #region Horizontal Collision Detection
        /// <summary>
        /// This method handles the horizontal collision detection for the walker
        /// melling.  It assumes the walker points are the walker points.
        /// </summary>
        protected void HandleHorCollDetection( CollisionDetector c, int maxPixelSlope, MovingEventArgs e )
        {
            if( MoveDirX != MoveDirection.None )
            {
				if( c.CheckCollisionHorizontal( this, e.NewLocation ) )
				{
					if( trace )
					{
						Console.WriteLine( "Horizontal collision found at " + e.NewLocation );
					}
					// checks for a collision slope, stores the vertical displacement from the origin.
                    Point colPoint;
                    Point lowPoint;
                    c.CheckHorizontalSlope( this, e.NewLocation, 4, MoveDirX, out lowPoint, out colPoint );
		
					// How high the hit point sits above the walker's bottom edge: new Y 100,
					// height 39, hit at Y 135 gives 4.
					float yDiff = e.NewLocation.Y - ( colPoint.Y - CollisionSize.Height );
					// Lifts the walker so its bottom rests on lowPoint.
					Vector2 testPos = new Vector2( e.NewLocation.X, lowPoint.Y - CollisionSize.Height );
					// A copy is passed, so the check cannot change middleColumn itself.
					bool middleCollides = c.CheckCollisionHorizontal( ( System.Drawing.Point[] ) this.middleColumn.Clone(), testPos, MoveDirX );
					bool colorStairs = c.CheckCollisionHorizontal( this.CollisionPointsHorizontalStairs, e.NewLocation, MoveDirX, true );
					// Turn if the step is higher than maxPixelSlope, or if the middle column hits
					// at the raised spot while yDiff is under maxPixelSlope + 500.
					if( yDiff > maxPixelSlope || ( middleCollides && (yDiff - 500) < maxPixelSlope) )
					{
						// A hit on the stair points leaves the move as proposed: no turn, no
						// climb.
						if( colorStairs ) 
						{
							return;
						}
						if( MoveDirX == MoveDirection.Right )
						{
							MoveDirX = MoveDirection.Left;
						}
						else
						{
							MoveDirX = MoveDirection.Right;
						}
						// Cancelling drops this frame's move, so the walker stays put as it turns.
						e.Cancel = true;
					}
					// we can walk up this hill, let's change the position.
					else
					{
						e.NewLocation = testPos;
					}
				}
            }
			else
			{
				if( trace )
				{
					Console.WriteLine( "I am a walker and my move dir x is NONE!!!!" );
				}
			}
        }
        #endregion

		/// <summary>
		/// Handles the frame animation.
		/// </summary>
		protected override void AdvanceFrame()
		{
			// None also runs the frames forward, so a walker with no direction still animates.
			if( MoveDirX == MoveDirection.Right || MoveDirX == MoveDirection.None )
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
			else if( MoveDirX == MoveDirection.Left )
			{
				// Left uses the flipped strip, so its frames run from the last column down,
				// wrapping to NumberSpritesCol - 1.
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
		/// Occurs when the movedirection has been changed.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMoveDirectionXChanged( MoveDirectionEventArgs e )
		{
			// The texture changes only on a direct Left/Right reversal; moving to or from None
			// keeps the current one.
			if( MoveDirX != MoveDirection.None )
			{
				if( MoveDirX == MoveDirection.Right && e.OldMoveDirection == MoveDirection.Left )
				{
					tex = Walker.Texture;
				}
				else if( MoveDirX == MoveDirection.Left && e.OldMoveDirection == MoveDirection.Right )
				{
					tex = Walker.FlippedTexture;
				}
			}
			base.OnMoveDirectionXChanged (e);
		}

		private void HandleVerticalCollision( CollisionDetector c, int maxPixelSlope, MovingEventArgs e )
		{
			if( MoveDirY == MoveDirection.Down )
			{
				MoveDirY = MoveDirection.None;
				// A fall higher than safeFallHeight kills, unless the walker is floating, which
				// lands it and resets its fall speed.
				if( z > safeFallHeight )
				{
					if( isFloating )
					{
						isFloating = false;
						ResetYSpeed();
						z = 0;
					}
					else
					{
						// Execution goes on after the death: the feet are still fixed below.
						OnDeath( new DieEventArgs( DeathBy.Falling ) );
					}
				}
				else
				{
					z = 0;
				}

				if( trace )
				{
					Console.WriteLine( "Attempting to figure out where a good position is." );
				}
				// Both branches fix the feet; a floater also leaves floating on any landing, even
				// one under safeFallHeight.
				if( !IsFloater )
				{
					Vector2 goodLocation = FixFeet();
					if( trace )
					{
						Console.WriteLine( "Position found at " + goodLocation.ToString() );
					}
					// fix up location depending on collision points.
					if( goodLocation != Vector2.Empty && e.NewLocation != goodLocation &&
						goodLocation != Vector2.Empty )
					{
						LocationNoEvent = goodLocation;
						lastFootFixPos = goodLocation.Y;
					}
				}
				else
				{
					isFloating = false;
					Vector2 goodLocation = FixFeet();
					if( trace )
					{
						Console.WriteLine( "Position found at " + goodLocation.ToString() );
					}
					// fix up location depending on collision points.
					if( goodLocation != Vector2.Empty && e.NewLocation != goodLocation &&
						goodLocation != Vector2.Empty )
					{
						LocationNoEvent = goodLocation;
						lastFootFixPos = goodLocation.Y;
					}
				}
			}
			else if( MoveDirY == MoveDirection.Up )
			{
				// Hitting something on the way up starts a fall.
				MoveDirY = MoveDirection.Down;
			}
			// The proposed move is always dropped; any new position was already set through
			// LocationNoEvent.
			e.Cancel = true;
		}

        /// <summary>
        /// Handles detecting the collision and fixing the position of the melling.  Right now assumes that there
        /// is only one collision to register.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="maxPixelSlope"></param>
        /// <param name="e"></param>
        protected void HandleVerCollDetection( CollisionDetector c, int maxPixelSlope, MovingEventArgs e )
        {
            if ( c.CheckCollisionVertical( this, e.NewLocation ) )
			{
				if( trace )
				{
					Console.WriteLine( "Vertical collision found at " + e.NewLocation );
				}
				HandleVerticalCollision( c, maxPixelSlope, e );
            }
            else
            {
				if( trace )
				{
					Console.WriteLine( "No vertical collision found." );
				}
				// Once fallen past floatHeight (5), a floater starts floating with fall speed 40,
				// only once per fall.
				if( this.z > floatHeight && this.isFloating == false && IsFloater )
				{
					isFloating = true;
					MoveSpeedY = 40;
				}
				// not colliding vertically
                MoveDirY = MoveDirection.Down;
                z += LastFallIncrement;
				// Past the back buffer height plus 20 the walker dies offscreen: with a 600 px
				// buffer, once z exceeds 620.
				if( z > (Form1.BackBufferHeight + 20) )
				{
					Die( DeathBy.Offscreen );
				}
			
            }
        }
        #region Collision Detection
        /// <summary>
        /// Handles doing collision detection for a walker.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="maxPixelSlope"></param>
        /// <param name="e"></param>
        public override void HandleCollDetection(CollisionDetector c, int maxPixelSlope, MovingEventArgs e)
        {
			if( trace )
			{
				Console.WriteLine( "I am being asked to handle collision detection." );
			}
            // Horizontal runs first, so the vertical check sees NewLocation as raised by a climb;
            // it runs even after a turn cancelled the move.
            HandleHorCollDetection(c, maxPixelSlope, e);
			HandleVerCollDetection(c,maxPixelSlope,e);
        }
        #endregion
		/// <summary>
		/// This method allows a walker to have its own way of drawing stuff.
		/// </summary>
		protected override void OnDraw( EventArgs e )
		{
			sprite.Begin( SpriteFlags.AlphaBlend );
			if( tex != null )
			{
				lock( tex )
				{
					int fixFallingDisplay = 0;
					// While falling far the frame is drawn 2 px to the left.
					if( IsFallingFar ) { fixFallingDisplay = -2;}
					// Shifts the image by collision minus render height so their bottoms line up:
					// a 41 px box and 39 px frame draw 2 px lower.
					int fixHeightDiff = CollisionSize.Height - RenderSize.Height;
					// Frames sit side by side in one row: column 5 starts at x = 5 × 32 = 160.
					Rectangle useSource = new Rectangle( RenderSize.Width * Column,0,
						RenderSize.Width,RenderSize.Height );
					sprite.Draw( tex, useSource,new Vector3(),
						new Vector3( Location.X + WorldTransform.X + fixFallingDisplay + XPixelOffset,
						Location.Y + WorldTransform.Y + fixHeightDiff + YPixelOffset, 0 ), Color.White );
				}
			}
			sprite.End();
			ModelManager mm = ModelManager.Singleton;
			if( IsExploding )
			{
				// MSLeft is in milliseconds; 2300 shows as "2.3", in a 12 px band above the
				// sprite.
				double secsLeft = MSLeft / 1000.0f;
				String printed = string.Format( "{0:0.0}", secsLeft );
				ExplodeFont.DrawText( null, printed, 
					new Rectangle( (int)Location.X + (int)mm.WorldTransform.X, (int)Location.Y - 12 + (int)mm.WorldTransform.Y, RenderSize.Width, 12 ), 
					DrawTextFormat.Center, Color.Blue );

			}
		}

        public override void Update( float elapsedTime )
        {
			if( trace )
			{
				if( traceSteps > 5 )
				{
					trace = false;
				}
				traceSteps++;
				Console.WriteLine( "I am being updated by time " + elapsedTime );
				Console.WriteLine( "My position before the update is " + Location.ToString() );
			}
            base.Update( elapsedTime );
			if( trace )
			{
				Console.WriteLine( "My position after the update is " + Location.ToString() );
			}
        }
		public override LemmingType Type
		{
			get
			{
				return LemmingType.Walker;
			}
		}

		#region Members
		private static SpriteTexture walkerTexture = null;
		private static SpriteTexture flippedWalkerTexture = null;
		private static Sprite staticSprite = null;
		private static ArrayList walkerCollMatrices = null;
		private static SpriteTexture fallTexture = null;
		private static SpriteTexture splatTexture = null;
		#endregion
	}
}
