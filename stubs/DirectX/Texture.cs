// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D): textures as 32-bit ARGB pixel arrays; see README.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>
	/// A texture of one level. Whatever Format is asked for, the stand-in keeps 32-bit ARGB pixels
	/// (row-major, one int each) and a Bitmap copy for drawing, rebuilt when the pixels have changed.
	/// </summary>
	public class Texture : IDisposable
	{
		int width;
		int height;
		int[] pixels;
		Bitmap bitmap;
		bool dirty = true;

		public Texture(Device device, int width, int height, int numLevels, Usage usage, Format format, Pool pool)
			: this(width, height, new int[width * height])
		{
		}

		internal Texture(int width, int height, int[] pixels)
		{
			this.width = width;
			this.height = height;
			this.pixels = pixels;
		}

		internal int[] Pixels
		{
			get { return pixels; }
		}

		/// <summary>
		/// The pixels as a Bitmap, brought up to date if they have changed.
		/// </summary>
		internal Bitmap Bitmap
		{
			get
			{
				if (bitmap == null)
				{
					bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
				}
				if (dirty)
				{
					BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
					for (int y = 0; y < height; y++)
					{
						Marshal.Copy(pixels, y * width, data.Scan0 + y * data.Stride, width);
					}
					bitmap.UnlockBits(data);
					dirty = false;
				}
				return bitmap;
			}
		}

		/// <summary>
		/// There is only one level; its surface.
		/// </summary>
		public Surface GetSurfaceLevel(int level)
		{
			return new Surface(this);
		}

		public SurfaceDescription GetLevelDescription(int level)
		{
			SurfaceDescription description;
			description.Width = width;
			description.Height = height;
			return description;
		}

		public void AddDirtyRectangle(Rectangle rect)
		{
			dirty = true;
		}

		internal void MarkDirty()
		{
			dirty = true;
		}

		public void Dispose()
		{
			if (bitmap != null)
			{
				bitmap.Dispose();
				bitmap = null;
			}
		}
	}

	public struct SurfaceDescription
	{
		public int Width;
		public int Height;
	}

	/// <summary>
	/// A texture's pixels, handed out as a copy by LockRectangle and written back by UnlockRectangle.
	/// </summary>
	public class Surface : IDisposable
	{
		Texture texture;
		Array locked;

		internal Surface(Texture texture)
		{
			this.texture = texture;
		}

		/// <summary>
		/// A new array of typeLock (a 4-byte struct laid out b, g, r, a) of the shape ranks
		/// ({height, width}), holding the texture's pixels.
		/// </summary>
		public Array LockRectangle(Type typeLock, LockFlags flags, int[] ranks)
		{
			if (Marshal.SizeOf(typeLock) != 4)
			{
				throw new ArgumentException("The stand-in locks 32-bit pixels only.", "typeLock");
			}
			locked = Array.CreateInstance(typeLock, ranks);
			GCHandle handle = GCHandle.Alloc(locked, GCHandleType.Pinned);
			try
			{
				Marshal.Copy(texture.Pixels, 0, handle.AddrOfPinnedObject(), Math.Min(locked.Length, texture.Pixels.Length));
			}
			finally
			{
				handle.Free();
			}
			return locked;
		}

		/// <summary>
		/// Copies the locked array back into the texture.
		/// </summary>
		public void UnlockRectangle()
		{
			if (locked == null)
			{
				return;
			}
			GCHandle handle = GCHandle.Alloc(locked, GCHandleType.Pinned);
			try
			{
				Marshal.Copy(handle.AddrOfPinnedObject(), texture.Pixels, 0, Math.Min(locked.Length, texture.Pixels.Length));
			}
			finally
			{
				handle.Free();
			}
			locked = null;
			texture.MarkDirty();
		}

		public void Dispose()
		{
			locked = null;
		}
	}

	/// <summary>
	/// Loads textures from TGA files (read here) or any file System.Drawing reads.
	/// </summary>
	public static class TextureLoader
	{
		public static Texture FromFile(Device device, string srcFile)
		{
			int width;
			int height;
			int[] pixels = Load(srcFile, out width, out height);
			return new Texture(width, height, pixels);
		}

		/// <summary>
		/// Loads the file scaled to width x height (nearest neighbour).
		/// </summary>
		public static Texture FromFile(Device device, string srcFile, int width, int height, int mipLevels, Usage usage, Format format, Pool pool, Filter filter, Filter mipFilter, int colorKey)
		{
			int srcWidth;
			int srcHeight;
			int[] src = Load(srcFile, out srcWidth, out srcHeight);
			if (srcWidth == width && srcHeight == height)
			{
				return new Texture(width, height, src);
			}
			int[] pixels = new int[width * height];
			for (int y = 0; y < height; y++)
			{
				int row = (int)((long)y * srcHeight / height) * srcWidth;
				for (int x = 0; x < width; x++)
				{
					pixels[y * width + x] = src[row + (int)((long)x * srcWidth / width)];
				}
			}
			return new Texture(width, height, pixels);
		}

		static int[] Load(string srcFile, out int width, out int height)
		{
			string path = StubPath.Resolve(srcFile);
			if (!File.Exists(path))
			{
				throw new FileNotFoundException("Texture file not found.", srcFile);
			}
			byte[] bytes = File.ReadAllBytes(path);
			if (string.Equals(Path.GetExtension(path), ".tga", StringComparison.OrdinalIgnoreCase))
			{
				return ReadTga(bytes, out width, out height);
			}
			using (MemoryStream stream = new MemoryStream(bytes))
			using (Bitmap image = new Bitmap(stream))
			{
				width = image.Width;
				height = image.Height;
				int[] pixels = new int[width * height];
				BitmapData data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				for (int y = 0; y < height; y++)
				{
					Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * width, width);
				}
				image.UnlockBits(data);
				return pixels;
			}
		}

		// Uncompressed true-colour TGA (image type 2), 24 or 32 bits per pixel.
		static int[] ReadTga(byte[] b, out int width, out int height)
		{
			if (b.Length < 18 || b[2] != 2 || (b[16] != 24 && b[16] != 32))
			{
				throw new InvalidDataException("Only uncompressed 24- or 32-bit TGA files are supported.");
			}
			width = b[12] | (b[13] << 8);
			height = b[14] | (b[15] << 8);
			int bytesPerPixel = b[16] / 8;
			bool topDown = (b[17] & 0x20) != 0;
			int colorMapBytes = b[1] == 0 ? 0 : (b[5] | (b[6] << 8)) * ((b[7] + 7) / 8);
			int offset = 18 + b[0] + colorMapBytes;
			if (b.Length < offset + width * height * bytesPerPixel)
			{
				throw new InvalidDataException("The TGA file is cut short.");
			}
			int[] pixels = new int[width * height];
			for (int row = 0; row < height; row++)
			{
				int y = topDown ? row : height - 1 - row;
				for (int x = 0; x < width; x++)
				{
					int alpha = bytesPerPixel == 4 ? b[offset + 3] : 255;
					pixels[y * width + x] = (alpha << 24) | (b[offset + 2] << 16) | (b[offset + 1] << 8) | b[offset];
					offset += bytesPerPixel;
				}
			}
			return pixels;
		}
	}
}
