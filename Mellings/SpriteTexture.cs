using System;
using System.Drawing;
using Microsoft.DirectX.Direct3D;

namespace Mellings
{
	/// <summary>
	/// A texture of a known size that the game's sprites draw from.
	/// </summary>
	public class SpriteTexture : IDisposable
	{
		/// <summary>
		/// The folder of the game's data.
		/// </summary>
		public static string FilePath = "files/";
		/// <summary>
		/// Built from FilePath once, so changing FilePath later does not change it.
		/// </summary>
		public static string BasherPath = FilePath + "Sprites\\basher.tga";

		Texture texture;
		Device device;
		Size size;
		Surface locked;
		bool disposableTexture = true;

		/// <summary>
		/// Loads an image file scaled to size.
		/// </summary>
		public SpriteTexture(Device device, string path, Size size)
			: this(device, TextureLoader.FromFile(device, path, size.Width, size.Height, 1, 0, Format.A8B8G8R8, Pool.Managed, Filter.Point, Filter.Point, 0), size)
		{
		}

		SpriteTexture(Device device, Texture texture, Size size)
		{
			this.device = device;
			this.texture = texture;
			this.size = size;
		}

		public static implicit operator Texture(SpriteTexture t)
		{
			// Returns the same texture, so disposing either side affects both.
			return t.texture;
		}

		public static explicit operator SpriteTexture(Texture t)
		{
			SurfaceDescription d = t.GetLevelDescription(0);
			// Has no device, so Device is null.
			return new SpriteTexture(null, t, new Size(d.Width, d.Height));
		}

		public Device Device
		{
			get{return device;}
		}
		/// <summary>
		/// False for textures that sprites share: Dispose leaves them alone.
		/// </summary>
		public bool DisposableTexture
		{
			get{return disposableTexture;}
			set{disposableTexture = value;}
		}
		public SurfaceDescription Surface
		{
			get{return texture.GetLevelDescription(0);}
		}

		internal Pixel[,] LockPixels()
		{
			locked = texture.GetSurfaceLevel(0);
			// Indexed [y, x]; every call must be paired with UnlockPixels, and locked holds one
			// surface at a time.
			return (Pixel[,])locked.LockRectangle(typeof(Pixel), 0, new int[] { size.Height, size.Width });
		}
		internal void UnlockPixels()
		{
			locked.UnlockRectangle();
			locked.Dispose();
		}

		/// <summary>
		/// A copy of the whole sheet mirrored left to right.
		/// </summary>
		public SpriteTexture HorizontalFlip()
		{
			return Copy(true);
		}
		public SpriteTexture Clone()
		{
			return Copy(false);
		}
		SpriteTexture Copy(bool flip)
		{
			SpriteTexture copy = new SpriteTexture(device, new Texture(device, size.Width, size.Height, 1, 0, Format.A8B8G8R8, Pool.Managed), size);
			// Serializes copies of the same texture.
			lock(this)
			{
				Pixel[,] from = LockPixels();
				Pixel[,] to = copy.LockPixels();
				// Flipping writes column x to Width - 1 - x, so 0 goes to Width - 1.
				for(int y = 0; y < size.Height; y++)
					for(int x = 0; x < size.Width; x++)
						to[y, flip ? size.Width - 1 - x : x] = from[y, x];
				copy.UnlockPixels();
				UnlockPixels();
			}
			return copy;
		}

		/// <summary>
		/// Clears the pixels of a rectangle of the texture.
		/// </summary>
		public void MakeTransparent(Rectangle rect)
		{
			// Clipped to the texture first, so an outside rect changes nothing; the dirty rect is
			// the clipped one.
			rect.Intersect(new Rectangle(new Point(0, 0), size));
			Pixel[,] p = LockPixels();
			for(int y = rect.Top; y < rect.Bottom; y++)
				for(int x = rect.Left; x < rect.Right; x++)
					p[y, x] = new Pixel();
			UnlockPixels();
			ModelManager.Singleton.AddDirtyRect(new DirtyTexRect(texture, rect));
		}

		/// <summary>
		/// Clears the pixels at points given from the corner of rect.
		/// </summary>
		public void MakeTransparent(Rectangle rect, Point[] points)
		{
			Rectangle bounds = new Rectangle(new Point(0, 0), size);
			Pixel[,] p = LockPixels();
			// Points outside the texture are skipped, but the whole rect is marked dirty.
			foreach(Point point in points)
				if(bounds.Contains(rect.X + point.X, rect.Y + point.Y))
					p[rect.Y + point.Y, rect.X + point.X] = new Pixel();
			UnlockPixels();
			ModelManager.Singleton.AddDirtyRect(new DirtyTexRect(texture, rect));
		}

		public void Dispose()
		{
			if(disposableTexture)
				texture.Dispose();
		}
	}
}
