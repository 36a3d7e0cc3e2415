/*
 * A filled pixel disc. At construction it gathers every integer point of its bounding box that
 * lies within the radius, and it then answers point, rectangle and local-coordinate queries from
 * that cached list. CollisionChanger uses it to clear round holes in the terrain.
 */
using System;
using System.Drawing;
using System.Collections;
 
 
namespace Mellings
{
	public struct Circle
	{
		private Point center;
		private int radius;
		private Point[] circlePoints;
		
		public Circle(Point center, int radius)
		{
			this.center = center;
			this.radius = radius;
			this.circlePoints = new Point[0];
			
			CreatePoints();
		}
		
		/// <summary>
		/// The circle through the corners of a rectangle.
		/// </summary>
		public Circle(Rectangle r) : this(new Point(r.X + r.Width/2, r.Y + r.Height/2), (int)Math.Ceiling(Math.Sqrt(r.Width*r.Width + r.Height*r.Height)/2))
		{
		}
		
		/// <summary>
		/// The points made relative to the corner of r.
		/// </summary>
		public Point[] MakeLocal(Point[] points, Rectangle r)
		{
			Point[] local = new Point[points.Length];
			for (int i = 0; i < points.Length; i++)
				local[i] = new Point(points[i].X - r.X, points[i].Y - r.Y);
			return local;
		}
		
		private void CreatePoints()
		{
			ArrayList pointHolder = new ArrayList();
			
			Rectangle bRect = BoundingRect;
			// The bounding box is half-open, so its right and bottom edges are skipped. With
			// center (10,10) and radius 2, i and j run 8..11, so (12,10) is left out even though
			// it is 2 away.
			for (int i = bRect.Left; i < bRect.Right; i++)
			{
				for (int j = bRect.Top; j < bRect.Bottom; j++)
				{
					Point t = new Point(i,j);
					if (this.Contains(t))
						pointHolder.Add(new Point(i,j));
				}
			}
			
			circlePoints = (Point[])pointHolder.ToArray(typeof(Point));
		}
		
		public Point Center
		{
			get
			{
				return center;
			}
		}
		
		public int Radius
		{
			get
			{
				return radius;
			}
			set
			{
				radius = value;
			}
		}
		
		public Rectangle BoundingRect
		{
			get
			{
				return new Rectangle(center.X-radius,center.Y-radius,radius*2,radius*2);
			}
		}
			
		public bool Contains(Point p)
		{
			// A point is inside when its Euclidean distance is at most the radius, so the boundary
			// counts.
			if (Math.Sqrt(Math.Pow(p.X-center.X,2) + Math.Pow(p.Y-center.Y,2)) <= this.radius)
			{
				return true;
			}
			
			return false;
		}
		
		public Point[] Points
		{
			get 
			{
				// Returns a copy, so callers cannot change the cached points.
				return (Point[])circlePoints.Clone();
			}
		}
		
		/// <summary>
		/// Each cached point is tested against r, and only those inside are kept.
		/// </summary>
		public Point[] IntersectPoints(Rectangle r)
		{
			ArrayList temp = new ArrayList();
			
			foreach (Point p in circlePoints)
				if (r.Contains(p))
					temp.Add(p);

			return ((Point[])temp.ToArray(typeof(Point)));
		}
		
	}
}
