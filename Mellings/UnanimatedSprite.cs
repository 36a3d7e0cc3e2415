using System.Drawing;
using Microsoft.DirectX.Direct3D;

namespace Mellings
{
	/// <summary>
	/// A sprite of one image that stays where it is put.
	/// </summary>
	public class UnanimatedSprite : GraphicSprite
	{
		public UnanimatedSprite(string fileName, Device device, Size size, Transform worldTransform)
			: base(new SpriteTexture(device, fileName, size), device, size, worldTransform)
		{
			MoveDirX = MoveDirection.None;
		}

		public UnanimatedSprite(string fileName, Device device, Size size, ImageFileFormat format, Transform worldTransform)
			: this(fileName, device, size, worldTransform)
		{
		}

		/// <summary>
		/// [row, col] is true where the image is opaque.
		/// </summary>
		public bool[,] CollisionMatrix
		{
			get
			{
				Pixel[,] p = tex.LockPixels();
				tex.UnlockPixels();
				// Only the top-left RenderSize area is read, so the texture's pixels must cover
				// it; any alpha above 0 counts as solid.
				bool[,] matrix = new bool[RenderSize.Height, RenderSize.Width];
				for(int y = 0; y < RenderSize.Height; y++)
					for(int x = 0; x < RenderSize.Width; x++)
						matrix[y, x] = p[y, x].a > 0;
				return matrix;
			}
		}
	}
}
