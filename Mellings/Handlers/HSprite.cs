/*
 * Wraps one AnimatedSprite as a leaf handler whose Update only renders it at the given point, so
 * any children added to it are not drawn.
 */
using Microsoft.DirectX.Direct3D;

namespace Mellings.Handlers {
	public class HSprite : Handler{
		protected AnimatedSprite sprite;

		#region Constructors
		public HSprite(Device d, Handler h, Mellings.Form1 form, string id, string file_name, int rows, int cols, System.Drawing.Size size, System.Drawing.Point p)
			: base(d, h,form,id) {
				this.sprite = new AnimatedSprite(file_name, d, rows, cols, size, new Transform());
				this.sprite.PointLocation = p;
		}
		#endregion

		#region Methods
		public override void Update() {
			this.sprite.Render();
		}
		#endregion
	}
}
