using System.Drawing;
using Microsoft.DirectX;

namespace Mellings
{
	public partial class CollisionDetector
	{
		/// <summary>
		/// Looks at what a melling runs into at newLocation. standPoint is where its feet go to climb:
		/// the highest top of the ground at its feet over n columns in direction dir; collisionPoint is
		/// the top of the highest thing its horizontal collision points hit.
		/// </summary>
		public void CheckHorizontalSlope(Melling m, Vector2 newLocation, int n, MoveDirection dir, out Point standPoint, out Point collisionPoint)
		{
			// newLocation is cut to whole pixels, so every test below works on the map's integer
			// grid.
			int xloc = (int)newLocation.X;
			int yloc = (int)newLocation.Y;
			// feet is the bottom row of the rectangle and standPoint starts one row under it,
			// centred: at y 100 with height 20, feet is 119 and standPoint.Y is 120.
			int feet = yloc + m.Rectangle.Height - 1;
			standPoint = new Point(xloc + m.Rectangle.Width / 2, feet + 1);
			collisionPoint = standPoint;
			bool found = false;
			foreach (Point r in m.CollisionPointsHorizontal)
			{
				Point p = new Point(xloc + r.X, yloc + r.Y);
				// The smallest Y wins, so the highest hit is kept; on a tie the first point in the
				// array stays. With no hit, both points stay at standPoint.
				if (Solid(p, dir) && (!found || p.Y < collisionPoint.Y))
				{
					collisionPoint = p;
					standPoint.X = p.X;
					found = true;
				}
			}
			collisionPoint.Y = Top(collisionPoint, dir);

			int step = dir == MoveDirection.Left ? -1 : 1;
			// standPoint only ever moves up, to a column top that is higher than the best one
			// found so far.
			for (int i = 0; i < n; i++)
			{
				// The scan starts at the hit column and runs n columns in the direction of travel,
				// along the row of the feet.
				Point p = new Point(collisionPoint.X + i * step, feet);
				if (!Solid(p, dir))
					continue;
				int top = Top(p, dir);
				if (top < standPoint.Y)
					standPoint = new Point(p.X, top);
			}
		}

		public bool CheckCollisionHorizontal(Melling s, Vector2 location, MoveDirection moveDirX, out Point topCollide)
		{
			return CheckCollisionHorizontal(s.CollisionPointsHorizontal, location, moveDirX, out topCollide);
		}

		/// <summary>
		/// Checks the points at location for ground; topCollide is the highest point that hit.
		/// </summary>
		public bool CheckCollisionHorizontal(Point[] collPoints, Vector2 location, MoveDirection moveDirX, out Point topCollide)
		{
			topCollide = Point.Empty;
			bool found = false;
			foreach (Point r in collPoints)
			{
				Point p = new Point((int)location.X + r.X, (int)location.Y + r.Y);
				if (CheckPointCollide(moveDirX, pixels[p.Y - this.location.Y, p.X - this.location.X], p, false) && (!found || p.Y < topCollide.Y))
				{
					topCollide = p;
					found = true;
				}
			}
			return found;
		}

		/// <summary>
		/// True where ground or a one-way area stops a melling moving in direction dir.
		/// </summary>
		private bool Solid(Point p, MoveDirection dir)
		{
			CollisionValue v = pixels[p.Y - location.Y, p.X - location.X];
			// A pixel counts as solid when either form of the check reports a collision.
			return CheckPointCollide(dir, v, p, false) || CheckPointCollide(dir, v, p, true);
		}

		/// <summary>
		/// The y of the top of the solid run that holds p.
		/// </summary>
		private int Top(Point p, MoveDirection dir)
		{
			int y = p.Y;
			// The climb stops at location.Y, the map's first row, so it never reads above the map.
			while (y > location.Y && Solid(new Point(p.X, y - 1), dir))
				y--;
			return y;
		}
	}
}
