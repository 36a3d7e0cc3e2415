/*
 * Turns a melling into a stopper that stands in place and registers itself as a collision object.
 * Walkers that touch it while heading toward its center turn around. It keeps only vertical
 * collision checks, and on death it unregisters itself and restores the walking direction it had
 * before.
 */
using System;
using System.Drawing;
using Microsoft.DirectX.Direct3D;

namespace Mellings
{
	/// <summary>
	/// A melling that stands still; others that walk into it turn around.
	/// </summary>
	public class Stopper : Melling, ICollisionObject
	{
		private static SpriteTexture stopperTexture = null;

		public static void CreateTexture( Device device )
		{
			stopperTexture = new SpriteTexture( device, SpriteTexture.FilePath + "Sprites\\stopper.tga", new Size( 640, 41 ) );
			// All stoppers share this texture, so marking it not disposable keeps one stopper's
			// Dispose from freeing it for the others.
			stopperTexture.DisposableTexture = false;
		}

		public Stopper( Melling s, SpriteTexture t ) : base( s, t )
		{
			tempDirX = MoveDirX;
			MoveDirX = MoveDirection.None;
			// CreateTexture must have run first; otherwise tex is null and OnDraw draws nothing.
			tex = stopperTexture;
			ModelManager.Singleton.AddCollisionObject( this );
		}

		public override float FallHeight
		{
			get { return z; }
			set { z = value; }
		}

		public override LemmingType Type
		{
			get { return LemmingType.Stopper; }
		}

		public override void HandleCollDetection( CollisionDetector c, int maxPixelSlope, MovingEventArgs e )
		{
			HandleVertCollDetection( c, maxPixelSlope, e );
		}

		public Rectangle CollisionRect
		{
			get { return Rectangle; }
		}

		/// <summary>
		/// Turns a melling that walks towards the stopper.
		/// </summary>
		public void HandleCollision( Melling melling, MovedEventArgs e, out bool stopCollChecking )
		{
			// Returns false so other collision objects are still checked for this melling.
			stopCollChecking = false;
			// Only a melling moving toward the center turns; one already walking away, such as one
			// left of center heading left, is left alone.
			if( ( melling.MoveDirX == MoveDirection.Right && melling.Center.X < Center.X ) ||
				( melling.MoveDirX == MoveDirection.Left && melling.Center.X > Center.X ) )
			{
				melling.TurnAround();
			}
		}

		protected override void OnDeath( DieEventArgs e )
		{
			ModelManager.Singleton.RemoveCollisionObject( this );
			// The saved direction is put back before base.OnDeath runs.
			MoveDirX = tempDirX;
			base.OnDeath( e );
		}
	}
}
