/*
 * Holds a 2D offset whose X and Y accept only values strictly between their min and max, and
 * converts to a Vector3 with Z set to zero.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Mellings{
	public class Transform {
		#region Class Variables

		float transX;
		float transY;
		float maxX;
		float maxY;
		float minX;
		float minY;
		#endregion

		#region Constructors
		public Transform() {
			// The mins stay 0 here, so this instance refuses 0 and negative offsets unless MinX or
			// MinY is set.
			this.maxX = float.MaxValue;
			this.maxY = float.MaxValue;
		}
		public Transform(float maxX, float maxY) {
			this.transX = this.transY = 0;
			this.maxX = maxX;
			this.maxY = maxY;
		}
		#endregion
		public void SetTrans(float transX, float transY) {
			this.X = transX;
			this.Y = transY;
		}
		public static implicit operator Vector3(Transform t) {
			return new Vector3(t.X, t.Y, 0);
		}
		#region Properties

		public float MinX {
			get { return this.minX; }
			set { this.minX = value; }
		}
		public float MinY {
			get { return this.minY; }
			set { this.minY = value; }
		}
		public float MaxX {
			get { return this.maxX; }
			set { this.maxX = value; }
		}
		public float MaxY {
			get { return this.maxY; }
			set { this.maxY = value; }
		}

		public float X {
			get { return this.transX; }
			set {
				// Out-of-range values are dropped silently rather than clamped: with MaxX 800,
				// setting 800 or 900 leaves X unchanged.
				if (value < this.maxX && value > this.minX) {
					this.transX = value;
				}
			}
		}
		public float Y {
			get { return this.transY; }
			set {
				if (value < this.maxY && value > this.minY) {
					this.transY = value;
				}
			}
		}
		#endregion



	}
}
