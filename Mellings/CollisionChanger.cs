/*
 * Clears terrain. It keeps the sprites registered through AddToCollisionMap, and on a Contact it
 * marks the hit area AllowAll in the collision map and makes the overlapping part of each
 * UnanimatedSprite's texture transparent. The circle form clears only the disc's pixels, and the
 * rectangle form clears the whole rectangle. Entries of other sprite types are skipped.
 */
using System.Collections;
using System.Drawing;
using System;
 
 
namespace Mellings
{
	public class CollisionChanger
	{
		private ArrayList spriteList;
		private bool DEBUG = false;
		private static int xx = 0;
		
		public CollisionChanger()
		{
	
			spriteList = new ArrayList();
		}
		
		public void AddSprites(params GraphicSprite[] sprites)
		{
			foreach (GraphicSprite temp in sprites)
				spriteList.Add(temp);			
		}
		
		public void Contact(Circle circ)
		{
			Rectangle circRect = circ.BoundingRect;
			
			foreach (GraphicSprite s in spriteList)
			{
				if (s is UnanimatedSprite)
				{
					UnanimatedSprite sprite = (UnanimatedSprite)s;
					Rectangle actRect = sprite.Rectangle;

					if (circRect.IntersectsWith(actRect))
					{
						Rectangle intersectRect = circRect;
						intersectRect.Intersect(sprite.Rectangle);
						
						// Turns the overlap into coordinates relative to the sprite's top-left
						// corner, the form MakeTransparent takes. For example, an overlap at
						// (50,30) on a sprite at (40,20) becomes (10,10).
						Rectangle intersectRectLocal = new Rectangle(intersectRect.Left-actRect.Left,intersectRect.Top-actRect.Top,intersectRect.Width,intersectRect.Height);
						
						// The disc is cleared from the map only when its bounding box overlaps a
						// registered sprite, and it is cleared once for each overlapping sprite.
						Point[] collidePoints = circ.Points;
						foreach (Point p in collidePoints)
							CollisionDetector.Singleton[p.X,p.Y] = CollisionValue.AllowAll;
						
						// Any exception from the texture edit is swallowed. The map stays cleared
						// even when the texture is not updated.
						try
						{
							// The disc points inside the sprite, made relative to the overlap's
							// corner.
							Point[] intersectC = circ.MakeLocal(circ.IntersectPoints(sprite.Rectangle),intersectRect);
							sprite.SpriteTexture.MakeTransparent(intersectRectLocal,intersectC);
						}
						catch {}
					}
				}
			}		
		}
		
		public void Contact(Rectangle rect)
		{
			foreach (GraphicSprite s in spriteList)
			{
				if (s is UnanimatedSprite)
				{
					UnanimatedSprite sprite = (UnanimatedSprite)s;
					if (rect.IntersectsWith(sprite.Rectangle))
					{
						Rectangle intersectRect = rect;
						Rectangle actRect = sprite.Rectangle;
						
						intersectRect.Intersect(actRect);
	
						// Clears every pixel of rect, not only the part that overlaps this sprite.
						// The indexer takes (x,y).
						for (int x = rect.X; x < rect.X + rect.Width; x++)
						{
							for (int y = rect.Y; y < rect.Y + rect.Height; y++)
							{		
								CollisionDetector.Singleton[x,y] = CollisionValue.AllowAll;
							}
						}
						
						if (this.DEBUG)
							Console.WriteLine("ATTEMPTING LOCK");
						
						Rectangle intersectRectLocal = new Rectangle(intersectRect.Left-actRect.Left,intersectRect.Top-actRect.Top,intersectRect.Width,intersectRect.Height);
						sprite.SpriteTexture.MakeTransparent(intersectRectLocal);
						if (DEBUG)
							Console.WriteLine("LOCKED SUCCESSFULLY.");
					}
				}
			}
		}
		
	}
}
