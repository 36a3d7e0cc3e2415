/*
 * A per-pixel collision map of CollisionValue entries, reached through one shared instance that
 * Initialize creates. Probes add a melling's collision point offsets to a location and read the
 * map. AllowNone is solid, AllowLeft and AllowRight mark one-way stair pixels, and other values
 * are passable in non-stair checks. Sprites are stamped in with AddToCollisionMap, which also
 * registers them with the CollisionChanger that later erases terrain.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Collections;
 
 
namespace Mellings
{
	public partial class CollisionDetector
	{

		/// <summary>
		/// Stored row-first: [y,x], with height rows and width columns.
		/// </summary>
		private MultiBitArray pixels;
		private ArrayList collisionSprites;
		private CollisionChanger collChanger;
		/// <summary>
		/// The map's origin in world coordinates. Initialize sets it to (0,0). Probes subtract it,
		/// but the indexer does not.
		/// </summary>
		private Point location;
		
		private static CollisionDetector singleton;

		
		public CollisionDetector(int width, int height, Point location)
		{
			this.location = location;
			pixels = new MultiBitArray(height, width);	
			this.collChanger = new CollisionChanger();
			collisionSprites = new ArrayList();
		}
		
		public CollisionChanger CollisionChanger
		{
			get 
			{
				return collChanger;
			}
		}
		
		public Size Size
		{
			get
			{
				return pixels.Rectangle.Size;
			}
		}
		
		public static CollisionDetector Singleton
		{
			get
			{
				return singleton;
			}
		}
		
		/// <summary>
		/// Must run before Singleton is read, or Singleton stays null.
		/// </summary>
		public static void Initialize(int width, int height)
		{
			CollisionDetector.singleton = new CollisionDetector(width,height,new Point(0,0));
		}
		
		public CollisionValue this[int x, int y]
		{
			get
			{
				return this.pixels[y,x];
			}
			set
			{
				this.pixels[y,x] = value;
			}
		}
		
		/// <summary>
		/// Truncates Y and probes one pixel above the feet. On a hit it returns one pixel higher
		/// still. Otherwise it probes 1..3 pixels below that point and returns one above the first
		/// hit. With Y 100.7, 99 is probed first. If that misses and 101 hits, the result is 100.
		/// Vector2.Empty means no ground was found.
		/// </summary>
		public Vector2 CheckFeetPos(Melling m, Point[] collPoints)
		{
			
			Vector2 v = new Vector2(m.Location.X,(int)m.Location.Y-1);
			if (CheckCollisionVertical(collPoints, v, m.MoveDirX))
				return new Vector2(v.X,v.Y-1);
	
			
			for (int i= 1; i < 4; i++)
			{
				Walker trace = null;
			
				if (m is Walker)
					trace = (Walker)m;
				
				Vector2 newV = new Vector2(v.X,v.Y+i);
				if (CheckCollisionVertical(collPoints, newV, m.MoveDirX))
				{
					
					return new Vector2(newV.X,newV.Y-1);
				}
				else if (trace != null && trace.Trace)
					Console.WriteLine("Collision not found at... " + newV.ToString());
			}
			
			return Vector2.Empty;
		}
		
		public Vector2 CheckFeetPos(Melling m)
		{
			return CheckFeetPos(m,m.CollisionPointsVertical);
		}
		
		/// <summary>
		/// Returns the current location if it is free. Otherwise it raises the location one pixel
		/// at a time, up to 19 pixels, and returns Vector2.Empty when none of these is free.
		/// </summary>
		public Vector2 CalculateUpPos(Melling m)
		{
			if (!CheckCollisionHorizontal(m, m.Location))
				return m.Location;
			
			for (int i=0;i < 20; i++)
			{
				Vector2 v = new Vector2(m.Location.X, m.Location.Y-i);
				if (!CheckCollisionHorizontal(m, v))
				{
					return v;
				}
			}
			
			return Vector2.Empty;
		}
	
		
		
		private bool CheckVertPointCollide(MoveDirection moveDirX, Point p)
		{
			// AllowNone is solid. A stair pixel counts as solid only if one of the 8 pixels above
			// it holds a different value, which makes it the top surface of a stair region.
			CollisionValue coll = this[p.X,p.Y];
			
			if (coll == CollisionValue.AllowNone)
				return true;
			
			int LENGTH = 8;
			for (int i = 1; i <= LENGTH; i++)
			{
				if (coll == CollisionValue.AllowRight || coll == CollisionValue.AllowLeft)
					if (this[p.X,p.Y-i] != coll)
						return true;
			}
			
			return false;
		}
		
		private bool CheckPointCollide(MoveDirection moveDirX, CollisionValue collValue, Point p, bool stairs)
		{
			// Outside stair mode only AllowNone blocks. In stair mode AllowRight blocks rightward
			// probes, AllowLeft blocks leftward probes, and Undefined is blocked by both.
			if (!stairs)
				return collValue == CollisionValue.AllowNone;
			if ((moveDirX == MoveDirection.Right || moveDirX == MoveDirection.Undefined) && collValue == CollisionValue.AllowRight)
				return true;
			if ((moveDirX == MoveDirection.Left || moveDirX == MoveDirection.Undefined) && collValue == CollisionValue.AllowLeft)
				return true;
			
			return false;
		}
		
		public bool CheckCollisionHorizontal(Melling s,Vector2 location, out Point topCollide)
		{
			return CheckCollisionHorizontal(s,location,s.MoveDirX,out topCollide);
		}
		
		
		public bool CheckCollisionHorizontal(Point[] collPoints,Vector2 location, MoveDirection moveDirX, bool stairs)
		{
			int xloc = (int)location.X;
			int yloc = (int)location.Y;
			
			foreach (Point r in collPoints)
			{
				// The map is read at the map-relative pixel. The world-coordinate Point passed on
				// is not used by CheckPointCollide.
				CollisionValue collvalue = pixels[yloc+r.Y-this.location.Y,xloc+r.X-this.location.X];
				if (CheckPointCollide(moveDirX, collvalue, new Point(xloc+r.X,yloc+r.Y),stairs))
					return true;
			}
			
			return false;
		}
		
		public bool CheckCollisionHorizontal(Point[] collPoints,Vector2 location, MoveDirection moveDirX)
		{
			return CheckCollisionHorizontal(collPoints,location,moveDirX,false);
		}
		
		public bool CheckStairCollisionHorizontal(Point[] collPoints,Vector2 location, MoveDirection moveDirX)
		{
			return CheckCollisionHorizontal(collPoints,location,moveDirX,true);
		}
		
		public bool CheckCollisionHorizontal(Melling s,Vector2 location)
		{
			// A hit is either solid terrain under the horizontal points or stair terrain under the
			// stair points.
			return (CheckCollisionHorizontal(s.CollisionPointsHorizontal,location,s.MoveDirX))
				||(CheckStairCollisionHorizontal(s.CollisionPointsHorizontalStairs,location,s.MoveDirX));
		}
				
				
		public bool CheckCollisionVertical(Point[] collPoints,Vector2 location, MoveDirection moveDirX)
		{
			if (collPoints == null)
				MessageBox.Show("Error: null points returned!");
			
			int xloc = (int)location.X;
			int yloc = (int)location.Y;
			foreach (Point r in collPoints)
			{
				if (CheckVertPointCollide(moveDirX, new Point(xloc+r.X-this.location.X,yloc+r.Y-this.location.Y)))
					return true;
			}
			return false;
		}
		
		public bool CheckCollisionVertical(Melling s, Vector2 location)
		{
			return CheckCollisionVertical(s.CollisionPointsVertical,location,s.MoveDirX);
		}
		
		/// <summary>
		/// Within r, only pixels equal to oldValue are changed, so other kinds of terrain are kept.
		/// </summary>
		public void ChangeCollisionRect(Rectangle r, CollisionValue oldValue, CollisionValue newValue)
		{
			int x = r.X;
			int y = r.Y;
			
			for (int i = x; i < r.Width+x; i++)
			{
				for (int j = y; j < r.Height+y; j++)
				{
					if (pixels[j,i] == oldValue)
						pixels[j,i] = newValue;
				}
			}
		}
		
		/// <summary>
		/// Wherever the sprite's mask is true, the pixel gets collValue, but pixels that are
		/// already AllowNone stay solid. The mask is indexed [row,col] relative to the sprite.
		/// </summary>
		public void AddToCollisionMap(UnanimatedSprite s, CollisionValue collValue)
		{
			bool[,] spriteMatrix = s.CollisionMatrix;
			int x = (int)s.Location.X-location.X;
			int y = (int)s.Location.Y-location.Y;
			
			for (int i = x; i < x+s.RenderSize.Width;i++)
			{
				for (int j = y; j < y+s.RenderSize.Height; j++)
				{
					if (spriteMatrix[j-y,i-x])
						if (pixels[j,i] != CollisionValue.AllowNone) 
							pixels[j,i] = collValue;
				}
			}
			
			
			collisionSprites.Add(s);
			collChanger.AddSprites(s);
		}
		
		/// <summary>
		/// Paints the map into a texture and draws it at the world transform: AllowNone in blue,
		/// AllowLeft in green, AllowRight in red, other pixels as loaded. Every object is created
		/// and disposed on each call.
		/// </summary>
		public void BlitMatrix(Device device, int width, int height)
		{
			Texture tex = TextureLoader.FromFile(device,"empty.tga",width,height,1,0,Format.A8B8G8R8,Pool.Managed,Filter.Point,Filter.Point,0);

			Sprite sprite = new Sprite(device);
			Surface surface = tex.GetSurfaceLevel(0);
			
			Pixel[,] p = (Pixel[,])surface.LockRectangle(typeof(Pixel),0, new int[]{height,width});
			for (int i=0; i < width; i++)
			{
				for (int j=0; j < height; j++)
				{
					CollisionValue collValue = pixels[j,i];
					if (collValue == CollisionValue.AllowNone)
					{
						p[j,i].a = 255;
						p[j,i].b = 255;
					}
					else if (collValue == CollisionValue.AllowLeft)
					{
						p[j,i].a = 255;
						p[j,i].g = 255;
					}
					else if (collValue == CollisionValue.AllowRight)
					{
						p[j,i].a = 255;
						p[j,i].r = 255;
					}
				}
			}
			
			surface.UnlockRectangle();
			
			sprite.Begin(SpriteFlags.DoNotSaveState);
			
			Vector3 op = ModelManager.Singleton.WorldTransform;
			sprite.Draw2D(tex,Rectangle.Empty,new Rectangle(0,0,width,height),new Point((int)op.X,(int)op.Y),Color.White);
			
			sprite.End();
			sprite.Dispose();
			tex.Dispose();
			surface.Dispose();
		}
	}
}
