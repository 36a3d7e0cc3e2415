/*
 * A sprite that glides toward a settable destination, moving each axis by at most speed pixels per
 * Update until it matches.
 */
using System;
using Microsoft.DirectX.Direct3D;
namespace Mellings.Handlers {
	public class HMover : HSprite {
	#region Class Variables

		private int speed;
		private System.Drawing.Point destination;
		#endregion

		#region Constructors
		public HMover(Device d, Handler h, Mellings.Form1 form, string id, string file_name, int rows, int cols, System.Drawing.Size size, System.Drawing.Point p, int speed)
			: base(d,h,form,id, file_name, rows, cols, size, p) {
			this.speed = speed;
			this.destination = p;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Renders first and moves afterwards, so the drawn position trails the stored one by a
		/// frame. Math.Min stops overshoot: going from Y 225 to 325 at speed 3 takes 33 steps of 3
		/// and a final step of 1.
		/// </summary>
		public override void Update() {
			base.Update();
			if (destination.X > this.sprite.PointLocation.X) {
				this.sprite.PointLocation = new System.Drawing.Point(this.sprite.PointLocation.X + Math.Min(speed,destination.X-this.sprite.PointLocation.X),this.sprite.PointLocation.Y);
			} else if (destination.X < this.sprite.PointLocation.X) {
				this.sprite.PointLocation = new System.Drawing.Point(this.sprite.PointLocation.X - Math.Min(speed,this.sprite.PointLocation.X - destination.X), this.sprite.PointLocation.Y);
			}
			if (destination.Y > this.sprite.PointLocation.Y) {
				this.sprite.PointLocation = new System.Drawing.Point(this.sprite.PointLocation.X,this.sprite.PointLocation.Y + Math.Min(speed,destination.Y-this.sprite.PointLocation.Y));
			} else if (destination.Y < this.sprite.PointLocation.Y) {
				this.sprite.PointLocation = new System.Drawing.Point(this.sprite.PointLocation.X, this.sprite.PointLocation.Y - Math.Min(speed,this.sprite.PointLocation.Y - destination.Y));
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Write-only; setting it only retargets the sprite, and the following Updates do the
		/// moving.
		/// </summary>
		public System.Drawing.Point Destination {
			set { this.destination = value; }
		}
		#endregion
	}
}
