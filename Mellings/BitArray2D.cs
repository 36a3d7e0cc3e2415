using System.Collections;
using System.Drawing;

namespace Mellings
{
	/// <summary>
	/// A height x width map of bits read as [y, x]. Outside the map reads give false and writes are ignored.
	/// </summary>
	public class BitArray2D
	{
		BitArray bits;
		Rectangle rect;
		public BitArray2D(int height, int width)
		{
			bits = new BitArray(height * width);
			rect = new Rectangle(0, 0, width, height);
		}

		public Rectangle Rectangle
		{
			get{return rect;}
		}

		public bool this[int y, int x]
		{
			get
			{
				// Storage is row-major, so with width 10, [2, 3] is bit 23. Contains also rejects
				// negative indexes, which keeps them out of the BitArray.
				return rect.Contains(x, y) && bits[y * rect.Width + x];
			}
			set
			{
				if(rect.Contains(x, y))
					bits[y * rect.Width + x] = value;
			}
		}
	}
}
