// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D): draws with System.Drawing; see README.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
	[Flags]
	public enum ClearFlags
	{
		Target = 1
	}

	public enum Cull
	{
		None = 1
	}

	[Flags]
	public enum VertexFormats
	{
		Position = 2,
		Diffuse = 0x40
	}

	public enum PrimitiveType
	{
		PointList = 1
	}

	[Flags]
	public enum Usage
	{
		Dynamic = 0x200
	}

	public enum Pool
	{
		Default = 0,
		Managed = 1
	}

	public enum LockFlags
	{
		None = 0
	}

	public enum Format
	{
		A8B8G8R8 = 32
	}

	public enum Filter
	{
		Point = 2
	}

	public enum ImageFileFormat
	{
		Bmp = 0
	}

	[Flags]
	public enum SpriteFlags
	{
		AlphaBlend = 16,
		DoNotSaveState = 128
	}

	[Flags]
	public enum DrawTextFormat
	{
		Center = 1,
		VerticalCenter = 4,
		WordBreak = 16,
		ExpandTabs = 64,
		NoClip = 256
	}

	public enum DeviceType
	{
		Hardware = 1
	}

	public enum CreateFlags
	{
		SoftwareVertexProcessing = 32
	}

	public enum SwapEffect
	{
		Discard = 1
	}

	public class PresentParameters
	{
		public bool Windowed;
		public SwapEffect SwapEffect;
	}

	/// <summary>
	/// Render states the game sets; they do not change how the stand-in draws.
	/// </summary>
	public class RenderStateManager
	{
		public Cull CullMode { get; set; }
		public bool Lighting { get; set; } = true;
	}

	/// <summary>
	/// The world and projection transforms used by DrawPrimitives.
	/// </summary>
	public class Transforms
	{
		public Matrix World { get; set; } = Matrix.Identity;
		public Matrix Projection { get; set; } = Matrix.Identity;
	}

	/// <summary>
	/// Draws into a back buffer bitmap the size of the window's client area; Present shows it.
	/// </summary>
	public class Device : IDisposable
	{
		Control renderWindow;
		Bitmap backBuffer;
		Graphics graphics;
		VertexBuffer streamSource;
		System.Diagnostics.Stopwatch retrace = System.Diagnostics.Stopwatch.StartNew();

		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
		{
			this.renderWindow = renderWindow;
			Size size = renderWindow.ClientSize;
			backBuffer = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height), PixelFormat.Format32bppArgb);
			graphics = Graphics.FromImage(backBuffer);
			RenderState = new RenderStateManager();
			Transform = new Transforms();
		}

		public RenderStateManager RenderState { get; private set; }

		public Transforms Transform { get; private set; }

		public VertexFormats VertexFormat { get; set; }

		/// <summary>
		/// The back buffer, for Sprite and Font.
		/// </summary>
		internal Graphics BackBufferGraphics
		{
			get { return graphics; }
		}

		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
		{
			graphics.Clear(color);
		}

		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil, Rectangle[] regions)
		{
			CompositingMode mode = graphics.CompositingMode;
			graphics.CompositingMode = CompositingMode.SourceCopy;
			using (SolidBrush brush = new SolidBrush(color))
			{
				foreach (Rectangle region in regions)
				{
					graphics.FillRectangle(brush, region);
				}
			}
			graphics.CompositingMode = mode;
		}

		public void BeginScene()
		{
		}

		public void EndScene()
		{
		}

		/// <summary>
		/// Copies the back buffer onto the window, if it is still there.
		/// </summary>
		public void Present()
		{
			if (renderWindow.IsDisposed || !renderWindow.IsHandleCreated)
			{
				return;
			}
			using (Graphics window = renderWindow.CreateGraphics())
			{
				window.CompositingMode = CompositingMode.SourceCopy;
				window.DrawImageUnscaled(backBuffer, 0, 0);
			}
			// waits for the next 60 Hz retrace, as the default presentation interval does
			int wait = 1000 / 60 - (int)retrace.ElapsedMilliseconds;
			if (wait > 0)
			{
				System.Threading.Thread.Sleep(wait);
			}
			retrace.Restart();
		}

		public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes)
		{
			streamSource = streamData;
		}

		/// <summary>
		/// Draws the stream source's PositionColored vertices as one-pixel points, placed by World * Projection.
		/// </summary>
		public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
		{
			CustomVertex.PositionColored[] vertices = streamSource == null ? null : streamSource.Vertices as CustomVertex.PositionColored[];
			if (vertices == null)
			{
				return;
			}
			Matrix m = Transform.World * Transform.Projection;
			int end = Math.Min(vertices.Length, startVertex + primitiveCount);
			using (SolidBrush brush = new SolidBrush(Color.Empty))
			{
				for (int i = startVertex; i < end; i++)
				{
					CustomVertex.PositionColored v = vertices[i];
					float x = v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41;
					float y = v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42;
					float w = v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + m.M44;
					if (w != 0f)
					{
						x /= w;
						y /= w;
					}
					int sx = (int)Math.Floor((x + 1f) / 2f * backBuffer.Width);
					int sy = (int)Math.Floor((1f - y) / 2f * backBuffer.Height);
					brush.Color = Color.FromArgb(v.Color);
					graphics.FillRectangle(brush, sx, sy, 1, 1);
				}
			}
		}

		public void Dispose()
		{
			graphics.Dispose();
			backBuffer.Dispose();
		}
	}

	/// <summary>
	/// Vertices kept in an array for the buffer's life; Lock hands out that array.
	/// </summary>
	public class VertexBuffer : IDisposable
	{
		Array vertices;

		public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
		{
			vertices = Array.CreateInstance(typeVertexType, numVerts);
		}

		internal Array Vertices
		{
			get { return vertices; }
		}

		public Array Lock(int offsetToLock, LockFlags flags)
		{
			return vertices;
		}

		public void Unlock()
		{
		}

		public void Dispose()
		{
		}
	}

	public static class CustomVertex
	{
		/// <summary>
		/// A vertex with a position and an ARGB colour.
		/// </summary>
		public struct PositionColored
		{
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse;

			public float X;
			public float Y;
			public float Z;
			public int Color;

			public Vector3 Position
			{
				get { return new Vector3(X, Y, Z); }
				set
				{
					X = value.X;
					Y = value.Y;
					Z = value.Z;
				}
			}
		}
	}
}
