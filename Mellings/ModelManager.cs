using System;
using System.Runtime.CompilerServices;
using Microsoft.DirectX;
using System.Collections;
using System.Drawing;
using System.Threading;
using Microsoft.DirectX.Direct3D;
using LevelParser;

namespace Mellings
{
	/// <summary>
	/// Summary description for ModelManager.
	/// 
	/// This class controls the updating and rendering of all of the 
	/// game's sprites.
	/// 
	/// Also contains event handling for the sprites.
	/// </summary>
	public class ModelManager : IDisposable
	{
		#region Members


		// members

		private Device device;
		private int maxPixelSlope = 13;
		static ModelManager singleton;
		volatile ArrayList sprites;
		ArrayList particleEffects = new ArrayList();
		int numLemmings = 0;

		// movement
		ArrayList collisionObjects;
		SpriteAnimationPlayer player;
		UnanimatedSprite backGround = null;
		UnanimatedSprite foreGround = null;
		Transform worldTransform;
		Stack dirtyRects;
		
		// events
		public event LemmingTypeEventHandler LemmingCreated;
		public event CollisionSpriteEventHandler CollisionSpriteCreated;

		// random number generator
		System.Random r = new Random();

		// for synchronization of the renderall method
		Queue addQueue = new Queue();
		Queue removeQueue = new Queue();

		// for timing
		public static Size StickSize
		{
			get{return stickSize;}
		}
		static Size stickSize;
		static float averageTime;
		static double totalElapsed;
		static int totalTimes;
		static readonly int maxTimes = 600;

		#endregion

		#region Event Handlers
		protected virtual void OnCollisionSpriteCreated(CollisionSpriteEventArgs e)
		{
			if( CollisionSpriteCreated != null ) 
				CollisionSpriteCreated(this, e);

		}
		
		public Transform WorldTransform
		{
			get{ return worldTransform; }
		}

		public int MaxPixelSlope
		{
			get{ return maxPixelSlope; }
		}

		/// <summary>
		/// Add a dirty rect to be updated.
		/// </summary>
		/// <param name="r">Dirty rect.</param>
		public void AddDirtyRect(DirtyTexRect r)
		{
			dirtyRects.Push(r);
		}

		/// <summary>
		/// Update all dirty rects.
		/// </summary>
		void UpdateDirtyRects()
		{
			// The stack pops rects in the reverse order of AddDirtyRect.
			while(dirtyRects.Count > 0)
			{
				((DirtyTexRect)dirtyRects.Pop()).MakeDirty();
			}
		}

		public int NumLemmings
		{
			get{return numLemmings;}
		}

		protected virtual void OnLemmingCreated(LemmingTypeEventArgs e)
		{
			if( LemmingCreated != null ) 
				LemmingCreated(this, e);
			// The count is raised after the handlers run, so they still see the old value.
			numLemmings++;
		}
		#endregion

		#region ModelManager Singleton Operation

		private ModelManager(Device device)
		{
			this.device = device;
			sprites = new ArrayList();
			collisionObjects = new ArrayList();
			worldTransform = new Transform();
			player = new SpriteAnimationPlayer(device);
			dirtyRects = new Stack();
		}

		public void AddCollisionObject(ICollisionObject o)
		{

			lock(collisionObjects.SyncRoot)
			{
				collisionObjects.Add(o);
			}
		}

		/// <summary>
		/// Set a foreGround object.
		/// </summary>
		/// <param name="foreGround">The ForeGround objcet.</param>
		public void SetForeground(UnanimatedSprite foreGround)
		{
			// The foreground is added as a sprite and put into the collision map with AllowNone.
			// The background is not in the list and is drawn separately in RenderAll.
			Singleton.AddSprites(true, foreGround);

			this.foreGround = foreGround;
		}

		/// <summary>
		/// Set a background object to be displayed.
		/// </summary>
		/// <param name="backGround">The background object.</param>
		public void SetBackground(UnanimatedSprite backGround)
		{
			this.backGround = backGround;
		}

		public void RemoveCollisionObject(ICollisionObject o)
		{
			lock(collisionObjects.SyncRoot)
			{
				collisionObjects.Remove(o);
			}
		}


		public void CreateWalker(Device device, Point p)
		{
			Walker b = Walker.Create(p, device);
			b.MoveDirX = MoveDirection.Right;
			AddSprites(false, b);
		}

		public void AddParticle(Particle p)
		{
			particleEffects.Add(p);
		}

		public void RemoveParticle(Particle p)
		{
			particleEffects.Remove(p);
		}

		public Melling GetMellingAtPoint(Point p)
		{
			// find the melling whose center is closest to point and contains that point
			double minDistance = double.MaxValue;
			Melling retVal = null;
 
			lock(sprites.SyncRoot)
			{
				foreach(GraphicSprite s in sprites)
				{
					if(s is Melling)
					{
						Melling m = (Melling)s;
						if(m.Rectangle.Contains(p))
						{
							Point mCenter = m.Center;
							double distance = Math.Sqrt(Math.Pow(mCenter.X - p.X , 2) + Math.Pow(mCenter.Y - p.Y, 2));
							// The strict comparison means that on a tie the melling earlier in the
							// list wins. Returns null when no melling rectangle contains p.
							if(distance < minDistance)
							{
								minDistance = distance;
								retVal = m;
							}
						}
					}
				}

				return retVal;
			}

		}

		/// <summary>
		/// Add a series of sprites to the model manager. This will cause the sprites to receive their updates and paints automatically.
		/// </summary>
		/// <param name="spriteArray">Sprite array in params format.</param>
		public void AddSprites(bool addToCollMap, params GraphicSprite[] spriteArray)
		{
			Thread.Sleep(1);
			lock(sprites.SyncRoot)
			{
				foreach(GraphicSprite sprite in spriteArray)
				{
					sprite.Moving += new MovingEventHandler(s_Moving);
					sprite.Moved += new MovedEventHandler(s_Moved);

					// RenderAll draws in list order, so unanimated sprites inserted at the front
					// are drawn beneath animated ones.
					if(sprite is UnanimatedSprite)
						sprites.Insert(0, sprite);
					else
						sprites.Add(sprite);
					
					if(addToCollMap && sprite is UnanimatedSprite)
					{
						CollisionDetector.Singleton.AddToCollisionMap((UnanimatedSprite) sprite, CollisionValue.AllowNone);
						OnCollisionSpriteCreated(new CollisionSpriteEventArgs((UnanimatedSprite)sprite));

					}

					if(sprite is Melling)
					{
						((Melling)sprite).Death += new DieEventHandler(HandleDeath);
						OnLemmingCreated(new LemmingTypeEventArgs(((Melling)sprite).Type));
					}	
				}
			}
		}

		/// <summary>
		/// Move each melling to a random possition on the level.
		/// </summary>
		/// <param name="level">Level to move mellings to.</param>
		public void RandomizeMellings(LevelParser.MellingLevel level)
		{
			lock(sprites.SyncRoot)
			{
			
				// for each sprite, cast it as a melling. If it is that type
				// change its random location.
				try
				{
					foreach(GraphicSprite gs in sprites)
					{
						if(gs is Melling)
						{
							Melling current = (Melling)gs;

							// create new location. move the melling. call the no event version so we
							// don't excite the collision map for no reason
							current.PointLocationNoEvent = new Point( r.Next(0, level.LevelWidth), r.Next(level.LevelHeight) );
						}

					}
				}
				catch{}
			}
		}

		public void AddSprites(bool addToCollMap, CollisionValue collValue, params GraphicSprite[] spriteArray)
		{
			lock(sprites.SyncRoot)
			{
				foreach(GraphicSprite sprite in spriteArray)
				{
					if(sprite is UnanimatedSprite)
						if(sprites.Count > 3)
							sprites.Insert(3, sprite);
						else
							sprites.Add(sprite);
					else
						addQueue.Enqueue(sprite);

					if(addToCollMap && sprite is UnanimatedSprite)
					{
						OnCollisionSpriteCreated(new CollisionSpriteEventArgs((UnanimatedSprite)sprite));
						CollisionDetector.Singleton.AddToCollisionMap((UnanimatedSprite) sprite, collValue);
					}

					
					if(sprite is Melling)
					{
						((Melling)sprite).Death += new DieEventHandler(HandleDeath);
						OnLemmingCreated(new LemmingTypeEventArgs(((Melling)sprite).Type));
					}	
				}
			}
		}

		public void RemoveSprites(GraphicSprite removeSprite)
		{
			lock(sprites.SyncRoot)
			{
				try
				{
					if(sprites.Contains(removeSprite))
					{
					
						// The count drops only for animated sprites that are still in the list, so
						// removing one twice does not count twice.
						if(removeSprite is AnimatedSprite)
							numLemmings --;

						sprites.Remove(removeSprite);
						
					}
				}
				catch{}
			}
		}

		private void EmptyQueues()
		{
			// Adds are applied before removes, so a sprite queued both ways in one frame ends up
			// removed.
			while(addQueue.Count > 0)
				sprites.Add(addQueue.Dequeue());

			while(removeQueue.Count > 0)
				sprites.Remove(removeQueue.Dequeue());

		}


		/// <summary>
		/// The average elapsed time per update. We use the average time to make sure
		/// that all sprites move at a standard speed.
		/// </summary>
		public float AverageTime
		{
			get{return averageTime;}
		}

		public void UpdateAll(LemmingExit exit)
		{
			lock(sprites.SyncRoot)
			{
				float lastTime;

				// Only the first maxTimes (600) frames are timed. After that averageTime stays
				// fixed, so every later update advances by the same step; for example, 600 frames
				// totalling 9.6 give 0.016 for the rest of the run.
				if(totalTimes < maxTimes)
				{
					lastTime = Utility.Timer(DirectXTimer.GetLastElapsedTime);
					totalTimes++;
					totalElapsed += lastTime;
					averageTime = ((float)totalElapsed) / totalTimes;
				}

				// Sprites, animations and particles all receive the average, not the last measured
				// time, so their speed does not follow frame jitter.
				lastTime = averageTime;


				try
				{
					foreach(GraphicSprite s in sprites)
					{
						s.Update(lastTime);
					}

					player.UpdateAnimations(lastTime);

					foreach(Particle p in particleEffects)
						p.Update(lastTime);

				}
				catch(InvalidOperationException){}

			}
		}

		/// <summary>
		/// Paint all sprites.
		/// </summary>
		public void RenderAll()
		{		
			// Queued adds and removes are applied before drawing, so sprites queued this frame are
			// drawn in the same frame.
			EmptyQueues();
			UpdateDirtyRects();
			// render background
			if(backGround != null)
				backGround.Render();

			// render sprites
			for(int i = 0; i < sprites.Count; i ++)
				if(sprites[i] != null)
					((GraphicSprite)sprites[i]).Render();

			player.DrawAnimations();

			foreach(Particle p in particleEffects)
				p.Draw(device);
			
		}

		public Melling GetUnnukedMelling()
		{
			// Returns the first non-exploding melling in list order, or null if all are exploding.
			foreach(GraphicSprite g in sprites)
			{
				if(g is Melling)
				{
					Melling current = (Melling) g;
					if(!current.IsExploding)
						return current;
				}
			}
			return null;
		}

		/// <summary>
		/// Render just the AnimatedSprites.
		/// </summary>
		public void RenderAnimatedSprites()
		{
			lock(sprites.SyncRoot)
			{
				try
				{
					foreach(GraphicSprite s in sprites)
					{
						if(s is AnimatedSprite)
							s.Render();
					}

				}
				catch{}
			}

		}

		public static void Initialize(Device device)
		{
			// Singleton returns null until this has been called.
			singleton = new ModelManager(device);
		}

		#endregion
		public static ModelManager Singleton
		{
			get{return singleton;}
		}

		public ArrayList getSpritesInRect(System.Drawing.Rectangle r)
		{
			// Only animated sprites are collected, into a new list that later changes to sprites
			// do not affect.
			ArrayList retVal = new ArrayList();

			lock(sprites.SyncRoot)
			{
				foreach(GraphicSprite s in sprites)
				{
					if(s is AnimatedSprite && r.IntersectsWith(((AnimatedSprite)s).Rectangle))
					{
						retVal.Add(s);
					}
				}
			}

			return retVal;
		}

		#region Utility


		private void CheckSpecialCollision(Melling s, MovedEventArgs e)
		{
			lock(collisionObjects.SyncRoot)
			{
				bool succeed;
				foreach(ICollisionObject c in collisionObjects)
				{
					// This skips the case where the melling is itself a registered collision
					// object.
					if(s != c)
						if(c.CollisionRect.IntersectsWith(s.Rectangle) )
						{
							c.HandleCollision(s, e, out succeed);
						}
				}
			}
		}

		#endregion

		#region Event Handling
		private void s_Moving(object sender, MovingEventArgs e)
		{
			lock(sender)
			{
				// Based on the type, we handle the calls differently
				Melling melling = sender as Melling;

				if(melling == null)
					return;

				melling.HandleCollDetection(CollisionDetector.Singleton, maxPixelSlope, e);
			}
		}

		private void s_Moved(object sender, MovedEventArgs e)
		{
			if(!(sender is AnimatedSprite))
				return;

			CheckSpecialCollision((Melling)sender, e);
		}

		private void HandleDeath(object sender, DieEventArgs e)
		{
			Melling m = (Melling)sender;
			// The dead melling leaves the list before any replacement sprite or effect is made.
			RemoveSprites(m);

			if(e.DeathBy == DeathBy.Falling)
			{
				Point splatPoint = m.PointLocation;
				AnimatedSprite splatter = Walker.CreateSplatter(splatPoint, device);
				SpriteAnimationPlayer.AnimationInfo[] steps = new SpriteAnimationPlayer.AnimationInfo[2];
				steps[0] = new SpriteAnimationPlayer.AnimationInfo(6, ParticleEffects.Splash);
				steps[1] = new SpriteAnimationPlayer.AnimationInfo(7, 0f);
				player.PlayAnimationAtPoint(splatter, steps);
			}
			if(e.DeathBy == DeathBy.ToWalker)
			{
				Melling walker = m.ToLemmingType(LemmingType.Walker);
				// The replacement walker keeps the fall height, so a fall already under way still
				// counts.
				walker.FallHeight = m.FallHeight;
				AddSprites(false, walker);
				if(m is Builder)
					walker.Pause(2000);
			}
			if(e.DeathBy == DeathBy.Explosion)
			{
				SoundManager.PlaySound(SpriteTexture.FilePath + "xplode.wav");
				Circle circle = new Circle(m.Rectangle);

				// check and change the collision map
				CollisionDetector.Singleton.CollisionChanger.Contact(
					circle);

				// The particle burst starts at the centre of the melling's rectangle.
				Particle.Explosion(400, m.Location.X + 
					0.5f * m.Rectangle.Width, m.Location.Y + 0.5f * m.Rectangle.Height, 150, Particle.MellingColor, 1.0f, this.device);
				
				
			}
		}



		public void Dispose()
		{
			// Errors are caught for each sprite, so one failed Dispose does not stop the rest.
			foreach(GraphicSprite g in sprites)
			{
				try
				{
				g.Dispose();
				}
				catch{}
			}

			try
			{
				backGround.Dispose();
			}
			catch{}
		}

		#endregion



	}
}
