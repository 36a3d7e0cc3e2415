// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D): sprites and text drawn with System.Drawing; see README.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>
	/// Draws textures onto the device's back buffer with alpha blending; the colour (tint) is ignored.
	/// </summary>
	public class Sprite : IDisposable
	{
		Device device;

		public Sprite(Device device)
		{
			this.device = device;
		}

		/// <summary>
		/// Begin and End do nothing in this stub and each Draw paints at once, unlike Direct3D,
		/// whose sprites are batched until End.
		/// </summary>
		public void Begin(SpriteFlags flags)
		{
		}

		public void End()
		{
		}

		/// <summary>
		/// Draws the source rectangle (Empty = whole texture) unscaled at position - center.
		/// </summary>
		public void Draw(Texture srcTexture, Rectangle srcRectangle, Vector3 center, Vector3 position, Color color)
		{
			Rectangle src = Source(srcTexture, srcRectangle);
			int x = (int)Math.Floor(position.X - center.X);
			int y = (int)Math.Floor(position.Y - center.Y);
			DrawImage(srcTexture, src, new Rectangle(x, y, src.Width, src.Height));
		}

		/// <summary>
		/// Draws the source rectangle (Empty = whole texture) scaled to destinationRectangle's size at position.
		/// </summary>
		public void Draw2D(Texture srcTexture, Rectangle srcRectangle, Rectangle destinationRectangle, Point position, Color color)
		{
			Rectangle src = Source(srcTexture, srcRectangle);
			DrawImage(srcTexture, src, new Rectangle(position, destinationRectangle.Size));
		}

		public void Dispose()
		{
		}

		// The source rectangle clipped to the texture.
		static Rectangle Source(Texture texture, Rectangle srcRectangle)
		{
			SurfaceDescription size = texture.GetLevelDescription(0);
			Rectangle whole = new Rectangle(0, 0, size.Width, size.Height);
			return srcRectangle.IsEmpty ? whole : Rectangle.Intersect(srcRectangle, whole);
		}

		void DrawImage(Texture texture, Rectangle src, Rectangle dest)
		{
			if (src.Width <= 0 || src.Height <= 0 || dest.Width <= 0 || dest.Height <= 0)
			{
				return;
			}
			Graphics graphics = device.BackBufferGraphics;
			graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
			graphics.PixelOffsetMode = PixelOffsetMode.Half;
			Bitmap bitmap = texture.Bitmap;
			if (src.Size == dest.Size)
			{
				graphics.DrawImage(bitmap, dest, src, GraphicsUnit.Pixel);
			}
			else if (src.Size == bitmap.Size)
			{
				graphics.DrawImage(bitmap, dest);
			}
			else
			{
				// Mono's System.Drawing scales a part of an image smoothly whatever the InterpolationMode, so cut it out first.
				using (Bitmap part = bitmap.Clone(src, PixelFormat.Format32bppArgb))
				{
					graphics.DrawImage(part, dest);
				}
			}
		}
	}

	/// <summary>
	/// Draws text onto the device's back buffer with its own copy of a System.Drawing font, which the caller may dispose.
	/// </summary>
	public class Font : IDisposable
	{
		Device device;
		System.Drawing.Font font;

		public Font(Device device, System.Drawing.Font font)
		{
			this.device = device;
			this.font = (System.Drawing.Font)font.Clone();
		}

		/// <summary>
		/// Draws text in rect; without WordBreak it is one unwrapped line, without NoClip it is clipped to rect.
		/// Returns the text's height in pixels.
		/// </summary>
		public int DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color)
		{
			if (text == null)
			{
				return 0;
			}
			Graphics graphics = device.BackBufferGraphics;
			using (StringFormat stringFormat = new StringFormat())
			using (SolidBrush brush = new SolidBrush(color))
			{
				if ((format & DrawTextFormat.WordBreak) == 0)
				{
					stringFormat.FormatFlags |= StringFormatFlags.NoWrap;
				}
				if ((format & DrawTextFormat.NoClip) != 0)
				{
					stringFormat.FormatFlags |= StringFormatFlags.NoClip;
				}
				if ((format & DrawTextFormat.Center) != 0)
				{
					stringFormat.Alignment = StringAlignment.Center;
				}
				if ((format & DrawTextFormat.VerticalCenter) != 0)
				{
					stringFormat.LineAlignment = StringAlignment.Center;
				}
				graphics.DrawString(text, font, brush, rect, stringFormat);
				return (int)Math.Ceiling(graphics.MeasureString(text, font, rect.Width, stringFormat).Height);
			}
		}

		public int DrawText(Sprite sprite, string text, Point pos, Color color)
		{
			return DrawText(sprite, text, pos.X, pos.Y, color);
		}

		/// <summary>
		/// Draws text with its top left corner at (x, y), unwrapped and unclipped.
		/// </summary>
		public int DrawText(Sprite sprite, string text, int x, int y, Color color)
		{
			if (text == null)
			{
				return 0;
			}
			Graphics graphics = device.BackBufferGraphics;
			using (SolidBrush brush = new SolidBrush(color))
			{
				graphics.DrawString(text, font, brush, x, y);
			}
			return (int)Math.Ceiling(graphics.MeasureString(text, font).Height);
		}

		public void Dispose()
		{
			font.Dispose();
		}
	}
}
