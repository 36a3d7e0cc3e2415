/*
 * Runs the main menu: three labels and a selector sprite drawn each frame, with Up and Down moving
 * the selector and Enter on the first entry tearing the menu down and starting a LevelHandler.
 * Once a game exists, Update only hands drawing to it, and hasFocus makes key presses do nothing
 * because the menu's form subscription stays live.
 */
using System;
using Microsoft.DirectX.Direct3D;

namespace Mellings.Handlers {
	public class HMainMenu : Handler {
		private HMover selector;
		private int selectorPos = 0;
		private LevelHandler game = null;
		private LemCursor cursor;
		private bool hasFocus = true;
		public HMainMenu(Device d, Mellings.Form1 form, string id) 
			: 
			base(d,null,form,id) {
			this.initMenu();
			this.cursor = new LemCursor(form,d);
		}

		public override Handler Parent {
			get {
				// Reading Parent always throws; the menu is the root and is built with a null
				// parent.
				throw new InvalidHandlerOpException("Attempt to change MainMenu's parent");
			}
		}
		public override void Update() {
			if (this.game != null) {
				this.game.Draw();
				return;
			}
			// Without a game the menu owns the whole frame: it clears, draws the children in
			// order, then draws the cursor last so it sits on top.
			this.device.Clear(ClearFlags.Target, System.Drawing.Color.Black, 1.0f, 0);
			this.device.BeginScene();
			base.Update();
			this.cursor.Draw();
			this.device.EndScene();
			this.device.Present();
		}
		
		protected override void form_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			if (!this.hasFocus) {
				return;
			}
			if (e.KeyCode == System.Windows.Forms.Keys.Up) {
				if (this.selectorPos > 0) {
					this.selectorPos--;
				}
			}else if (e.KeyCode == System.Windows.Forms.Keys.Down) {
				// Positions run from 0 to 1, one for each label.
				if (this.selectorPos < 1) {
					this.selectorPos++;
				}
			} else if (e.KeyCode == System.Windows.Forms.Keys.Enter) {
				switch (this.selectorPos) {
					case (0):
						this.destroyMenu();
						this.game = new LevelHandler(this.device, this.form);
						this.game.SwitchedLevel += new EventHandler(game_SwitchedLevel);
						this.game.NextLevel();
						this.hasFocus = false;
						break;
					case (1):
						break;
				}
			}
			// The selector's top is 225 + pos*100, so its 30-pixel height is centred on Label1
			// (200 to 280, centre 240) at pos 0 and on Label2 (centre 340) at pos 1, and HMover
			// then slides it there.
			this.selector.Destination = new System.Drawing.Point(650, 225 + this.selectorPos * 100);
		}
		private void initMenu() {
			this.AddChild(new HSprite(device, this, this.form,"Main Label", "textures/stick.tga", 1, 1, new System.Drawing.Size(400, 100), new System.Drawing.Point(50, 50)));
			this.AddChild(new HSprite(device, this, this.form, "Label1", "textures/stick.tga", 1, 1, new System.Drawing.Size(200, 80), new System.Drawing.Point(400, 200)));
			this.AddChild(new HSprite(device, this, this.form, "Label2", "textures/stick.tga", 1, 1, new System.Drawing.Size(200, 80), new System.Drawing.Point(400, 300)));
			this.selector = new HMover(this.device, this, this.form, "Selector", "textures/stick.tga", 1, 1, new System.Drawing.Size(30, 30), new System.Drawing.Point(650, 225), 3);
			this.AddChild(this.selector);
		}
		private void destroyMenu() {
			this.RemoveAllChildren();
		}

		private void game_SwitchedLevel(object sender, EventArgs e) {
			this.form.levelHandler_SwitchedLevel(this.game, e);
		}
	}
}
