/*
 * Stores a CollisionValue for every cell of a height-by-width grid by packing each value into two
 * bits, one per parallel BitArray2D, both indexed [y, x].
 */
using System.Drawing;

namespace Mellings
{
	/// <summary>
	/// Summary description for MultiBitArray.
	/// </summary>
	public class MultiBitArray
	{
		BitArray2D first, second;
		public MultiBitArray(int height, int width)
		{
			first = new BitArray2D(height, width);
			second = new BitArray2D(height, width);
		}

		public Rectangle Rectangle
		{
			get
			{
				return first.Rectangle; 
			}
		}

		/// <summary>
		/// Encoding of the bit pair (first, second): (true, true) is AllowNone, (true, false) is
		/// AllowRight, (false, true) is AllowLeft, and (false, false) is AllowAll.
		/// </summary>
		public CollisionValue this[int y, int x]
		{
			get
			{
				bool f = first[y, x];
				bool s = second[y, x];
				CollisionValue retVal;

				if(f)
				{
					if(s)
						retVal = CollisionValue.AllowNone;
					else
						retVal = CollisionValue.AllowRight;
				}
				else
				{
					if(s)
						retVal = CollisionValue.AllowLeft;	
					else
						retVal = CollisionValue.AllowAll;
				}

				return retVal;

			}

			set
			{
				// A value outside these four cases leaves both bits as they were.
				switch(value)
				{
					case CollisionValue.AllowNone:
						first[y, x] = true;
						second[y, x] = true;
						break;

					case CollisionValue.AllowAll:
						first[y, x] = false;
						second[y, x] = false;
						break;
					case CollisionValue.AllowLeft:
						first[y, x] = false;
						second[y, x] = true;
						break;

					case CollisionValue.AllowRight:
						first[y, x] = true;
						second[y, x] = false;
						break;
				}
			}
			
		}




     
	}
}
