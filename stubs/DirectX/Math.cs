// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX): the vector and matrix types the game uses; see README.
namespace Microsoft.DirectX
{
	/// <summary>
	/// A 2D vector.
	/// </summary>
	public struct Vector2
	{
		public float X;
		public float Y;

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		/// The vector (0, 0).
		/// </summary>
		public static Vector2 Empty
		{
			get { return new Vector2(0f, 0f); }
		}

		public static Vector2 Add(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X + b.X, a.Y + b.Y);
		}

		public static bool operator ==(Vector2 a, Vector2 b)
		{
			return a.X == b.X && a.Y == b.Y;
		}

		public static bool operator !=(Vector2 a, Vector2 b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is Vector2 && this == (Vector2)obj;
		}

		public override int GetHashCode()
		{
			return X.GetHashCode() ^ (Y.GetHashCode() * 397);
		}

		public override string ToString()
		{
			return "X: " + X + " Y: " + Y;
		}
	}

	/// <summary>
	/// A 3D vector.
	/// </summary>
	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}

	/// <summary>
	/// A 4x4 matrix, used with row vectors (v * World * Projection) as in Direct3D.
	/// </summary>
	public struct Matrix
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public static Matrix Identity
		{
			get
			{
				Matrix m = new Matrix();
				m.M11 = 1f;
				m.M22 = 1f;
				m.M33 = 1f;
				m.M44 = 1f;
				return m;
			}
		}

		/// <summary>
		/// Left-handed orthographic projection of a w x h view, depth zn..zf mapped to 0..1.
		/// </summary>
		public static Matrix OrthoLH(float w, float h, float zn, float zf)
		{
			Matrix m = new Matrix();
			m.M11 = 2f / w;
			m.M22 = 2f / h;
			m.M33 = 1f / (zf - zn);
			m.M43 = zn / (zn - zf);
			m.M44 = 1f;
			return m;
		}

		public static Matrix Translation(float x, float y, float z)
		{
			Matrix m = Identity;
			m.M41 = x;
			m.M42 = y;
			m.M43 = z;
			return m;
		}

		public static Matrix operator *(Matrix a, Matrix b)
		{
			Matrix m;
			m.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
			m.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
			m.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
			m.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;
			m.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
			m.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
			m.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
			m.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;
			m.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
			m.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
			m.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
			m.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;
			m.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
			m.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
			m.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
			m.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
			return m;
		}
	}
}
