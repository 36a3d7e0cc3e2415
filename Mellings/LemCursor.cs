/*
 * Draws a 32×32 mouse cursor as one of two sprites, an idle one and one for hovering over a
 * melling. Only the sprite in use follows the mouse, so SwapCursors hands the current position to
 * the other sprite when switching. Callers such as a cursor controller decide when to swap, and
 * Draw renders whichever sprite is current.
 */
using System;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using System.Collections;
using System.Drawing;

namespace Mellings{
	public partial class LemCursor : IDisposable{
		ArrayList cursors;
		GraphicSprite overMelling;
		GraphicSprite notOverMelling;
		readonly Size size;
		GraphicSprite currentCursor;
		ICursorController controller;
		Device device;
		Form1 parent;

		public LemCursor(Form1 parent, Device device) {
			this.parent = parent;
			this.device = device;
			this.size = new Size(32, 32);
			this.notOverMelling = new UnanimatedSprite(SpriteTexture.FilePath + "cursor.tga", device, size, new Transform());
			this.overMelling = new UnanimatedSprite(SpriteTexture.FilePath + "cursorA.tga", device, size, new Transform());
			this.cursors = new ArrayList(new GraphicSprite[] { this.notOverMelling, this.overMelling });
			this.currentCursor = this.notOverMelling;
			parent.MouseMove += new MouseEventHandler(this.parent_MouseMove);
		}
		#region Methods
		public void SetCursorController(ICursorController controller) {
			this.controller = controller;
		}
		public void SwapCursors() {
			// Copying the location matters because the hidden sprite stopped tracking the mouse
			// when it was swapped out.
			if (this.currentCursor != this.notOverMelling) {
				this.currentCursor = this.notOverMelling;
				this.currentCursor.PointLocation = this.overMelling.PointLocation;
			} else if(this.currentCursor != this.overMelling){
				this.currentCursor = this.overMelling;
				this.currentCursor.PointLocation = this.notOverMelling.PointLocation;
			}
		}
		public void Update(float lastTime) {
			this.currentCursor.Update(lastTime);
		}
		#endregion
		#region Properties
		/// <summary>
		/// Active means the hovering sprite is the one shown.
		/// </summary>
		public Cursors CurrentCursor {
			get {
				if (this.currentCursor == this.overMelling) {
					return Cursors.Active;
				} else {
					return Cursors.Inactive;
				}
			}
		}
		#endregion
		#region IDisposable implementation
		#region ICursor implementation
		public void Draw() {
			this.currentCursor.Render();
		}
		private void parent_MouseMove(object sender, MouseEventArgs e) {
			// Centres the sprite on the pointer: with the mouse at (100, 100) the sprite's corner
			// is placed at (84, 84).
			this.currentCursor.PointLocation = new Point(e.X-size.Width/2,e.Y-size.Height/2);
		}
		#endregion
		public void Dispose() {
			this.notOverMelling.Dispose();
			this.overMelling.Dispose();
		}
		#endregion
	}
}
