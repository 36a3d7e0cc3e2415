/*
 * A menu button draws one of two sprites at a fixed screen point and writes either a caption or a
 * remaining count over it. The count starts from the constructor and drops each time
 * ModelManager.Singleton raises LemmingCreated for the button's function; MyFunction reports None
 * once the count is used up, except for Walker. Setting Active to true, or SimulateClick, raises
 * Click, and the button named "pause" also swaps its two sprites so its image toggles. The static
 * border must be created by Initialize before any active button draws. The small classes after the
 * button carry a lemming type, a sprite, or a texture region to mark dirty.
 */
using System;
using System.Drawing;
using Microsoft.DirectX.Direct3D;

namespace Mellings
{
	/// <summary>
	/// Basic button that can be used to do small tasks
	/// </summary>
	public class MenuButton : IDisposable
	{
		public event EventHandler Click;
		/// <summary>
		/// Shared by all buttons and null until Initialize runs. draw moves it onto whichever
		/// button is active, so one sprite serves every button.
		/// </summary>
		static GraphicSprite border;

		/// <summary>
		/// The value "pause" changes both OnClick, which swaps the sprites, and draw, which shows
		/// the count instead of the caption and never draws the border.
		/// </summary>
		string name = "";
		GraphicSprite sprite;
		GraphicSprite activeSprite;
		Device device;
		Microsoft.DirectX.Direct3D.Font numberFont;
		Microsoft.DirectX.Direct3D.Font typeFont;
		/// <summary>
		/// Null means the button shows its count rather than a caption.
		/// </summary>
		string displayText = null;
		LemmingType function;
		
		int numLemmingsLeft = 0;
		bool active = false;
		
		public string Name
		{
			get{return name;}
			set{name = value;}
		}
		public static void Initialize(Device device)
		{
			border = new UnanimatedSprite(SpriteTexture.FilePath + "Buttons\\activeborder.tga", device, new Size(60, 70), new Transform());
		}
		public int LemmingsLeft
		{
			get{return numLemmingsLeft;}
			set{numLemmingsLeft = value;}
		}
		/// <summary>
		/// Raises the <see cref="Click"/>
		/// event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnClick(EventArgs e)
		{
			if(Click != null)
				Click(this, e);
			// The swap runs after the Click handlers, so handlers see the image from before the
			// toggle.
			if(Name == "pause")
				SwapTexture();
		}
		/// <summary>
		/// Swaps the texture between the active sprite of this menu button
		/// and the nonactive one.
		/// </summary>
		void SwapTexture()
		{
			GraphicSprite temp = sprite;
			sprite = activeSprite;
			activeSprite = temp;
		}
		void CreateFont()
		{
			// Each GDI font is needed only to build its Direct3D font and is disposed at once. The
			// Direct3D fonts live until Dispose.
			System.Drawing.Font f = new System.Drawing.Font("Boulder", 15, FontStyle.Bold);
			numberFont = new Microsoft.DirectX.Direct3D.Font(device, f);
			f.Dispose();
			f = new System.Drawing.Font("Arial", 10, FontStyle.Bold);
			typeFont = new Microsoft.DirectX.Direct3D.Font(device, f);
			f.Dispose();
		}

		/// <summary>
		/// The chained constructor loads the sprites and subscribes to LemmingCreated first. The
		/// starting count is stored afterwards.
		/// </summary>
		public MenuButton(Device device, string tex_file, string tex_fileActive, System.Drawing.Size size, System.Drawing.Point point,
			LemmingType function, int numLemmings):this(device, tex_file, tex_fileActive, size, point, function)
		{
			numLemmingsLeft = numLemmings;
		}		
		public MenuButton(Device device, string tex_file, GraphicSprite activeSprite, System.Drawing.Size size, System.Drawing.Point point,
			LemmingType function, int numLemmings):this(device, tex_file, activeSprite, size, point, function)
		{
			numLemmingsLeft = numLemmings;
		}
		public void Update(float lastTime)
		{
			// Only the active sprite is advanced, so an animated active sprite plays while the
			// inactive one stays still.
			activeSprite.Update(lastTime);
		}
		/// <summary>
		/// Used for buttons that just sit there
		/// </summary>
		/// <param name="device"></param>
		/// <param name="tex_file"></param>
		/// <param name="size"></param>
		/// <param name="point"></param>
		public MenuButton(Device device, string tex_file, GraphicSprite actSprite, System.Drawing.Size size, System.Drawing.Point point, LemmingType function)
		{
			sprite =  new UnanimatedSprite(tex_file, device, size, ImageFileFormat.Bmp, new Transform());
			activeSprite = actSprite;
			this.device = device;
			// The handler is attached to whichever ModelManager.Singleton exists when the button
			// is built.
			ModelManager.Singleton.LemmingCreated +=new LemmingTypeEventHandler(Singleton_LemmingCreated);
			this.function = function;
			sprite.MoveDirX = MoveDirection.None;
			sprite.MoveDirY = MoveDirection.None;
			activeSprite.MoveDirX = MoveDirection.None;
			activeSprite.MoveDirY = MoveDirection.None;
			sprite.PointLocation = point;
			activeSprite.PointLocation = point;
			CreateFont();
		}
		/// <summary>
		/// Used for buttons with two states that should toggle
		/// </summary>
		/// <param name="device"></param>
		/// <param name="tex_file"></param>
		/// <param name="size"></param>
		/// <param name="point"></param>

		public MenuButton(Device device, string tex_file, string tex_fileActive, System.Drawing.Size size, System.Drawing.Point point, LemmingType function)
		{
			sprite =  new UnanimatedSprite(tex_file, device, size, ImageFileFormat.Bmp, new Transform());
			activeSprite = new UnanimatedSprite(tex_fileActive, device, size, ImageFileFormat.Bmp, new Transform());
			this.device = device;
			ModelManager.Singleton.LemmingCreated +=new LemmingTypeEventHandler(Singleton_LemmingCreated);
			this.function = function;
			sprite.MoveDirX = MoveDirection.None;
			sprite.MoveDirY = MoveDirection.None;
			activeSprite.MoveDirX = MoveDirection.None;
			activeSprite.MoveDirY = MoveDirection.None;
			sprite.PointLocation = point;
			activeSprite.PointLocation = point;
			CreateFont();
		}
		/// <summary>
		/// Used for buttons that just display something, like the level handler
		/// </summary>
		/// <param name="device"></param>
		/// <param name="tex_file"></param>
		/// <param name="size"></param>
		/// <param name="point"></param>
		/// <param name="displayText"></param>
		public MenuButton(Device device, string tex_file, string tex_fileActive, System.Drawing.Size size, 
			System.Drawing.Point point, string displayText)
		{
			sprite =  new UnanimatedSprite(tex_file, device, size, ImageFileFormat.Bmp, new Transform());
			activeSprite = new UnanimatedSprite(tex_fileActive, device, size, ImageFileFormat.Bmp, new Transform());
			this.device = device;
			ModelManager.Singleton.LemmingCreated +=new LemmingTypeEventHandler(Singleton_LemmingCreated);
			sprite.MoveDirX = MoveDirection.None;
			sprite.MoveDirY = MoveDirection.None;
			activeSprite.MoveDirX = MoveDirection.None;
			activeSprite.MoveDirY = MoveDirection.None;
			sprite.PointLocation = point;
			activeSprite.PointLocation = point;
			
			// This constructor never sets function, so it keeps the enum's default value.
			this.displayText = displayText;
			CreateFont();
		}

		public System.Drawing.Rectangle Rectangle
		{
			get{return sprite.Rectangle;}
		}
		void Draw2DText(string text, int x, int y, Color c, Microsoft.DirectX.Direct3D.Font font)
		{
			System.Drawing.Rectangle r = sprite.Rectangle;
			// The text box starts at the sprite's corner plus the offset and shrinks by the same
			// offset, so it still ends at the sprite's bottom-right. For example, (5, 35) on a
			// 60x70 sprite gives a 55x35 box.
			font.DrawText(null, text, new System.Drawing.Rectangle(r.X + x, r.Y + y, r.Width - x, r.Height - y), DrawTextFormat.NoClip | DrawTextFormat.ExpandTabs | DrawTextFormat.WordBreak, c);
		}
		/// <summary>
		/// Gets or sets whether or not this button is active
		/// </summary>
		public bool Active
		{
			get{return active;}
			set
			{
				active = value;
				// Only activation raises Click. Setting Active to false changes nothing else.
				if(active)
					OnClick(EventArgs.Empty);
			}
		}
		public string Text
		{
			get{return displayText;}
		}
		public void SimulateClick()
		{
			OnClick(EventArgs.Empty);
		}
		public void draw()
		{
			// The pause button and the "Nuke All" button always draw the plain sprite, so the
			// pause button shows its toggle state without the border.
			if(active
				&& name != "pause" && displayText != "Nuke All")
			{
				//draw the active border

				border.LocationNoEvent = activeSprite.Location;	//move this around
				activeSprite.Render();
				border.Render();
			}
			else
				sprite.Render();

			// The pause button always shows a count, even if it has a caption. The count is
			// skipped only for Walker.
			if(displayText != null && name != "pause")
				Draw2DText(displayText, 0, 0, Color.White, typeFont);
			else
				if(function != LemmingType.Walker)
					Draw2DText(numLemmingsLeft.ToString(), 5, 35, Color.Red, numberFont);
		}
		public Size MySize
		{
			get{return sprite.RenderSize;}
		}
		public LemmingType MyFunction
		{
			get
			{
				// Walker stays available at any count. Other functions become None once the count
				// reaches zero or less.
				if(numLemmingsLeft > 0 || function == LemmingType.Walker)
					return function;
				else
					return LemmingType.None;
			}
		}
		private void Singleton_LemmingCreated(object sender, LemmingTypeEventArgs e)
		{
			// The count drops once per created lemming of the matching type.
			if(e.Type == function)
				numLemmingsLeft --;

		}
		public void Dispose()
		{
			// Releases only this button's sprites and fonts. The shared static border is left
			// alone.
			activeSprite.Dispose();
			sprite.Dispose();
			typeFont.Dispose();
			numberFont.Dispose();
		}

	}
	/// <summary>
	/// Carries the LemmingType that LemmingCreated handlers compare with each button's function.
	/// </summary>
	public class LemmingTypeEventArgs : EventArgs
	{
		LemmingType type;
		public LemmingType Type
		{
			get{return type;}
		}
		public LemmingTypeEventArgs(LemmingType t)
		{
			type = t;
		}
	}
	public class CollisionSpriteEventArgs : EventArgs
	{
		UnanimatedSprite sprite;
		public UnanimatedSprite Sprite
		{
			get{return sprite;}
		}
		public CollisionSpriteEventArgs(UnanimatedSprite s)
		{
			sprite = s;
		}
	}
	/// <summary>
	/// Holds a texture and a rectangle. Each call to MakeDirty adds that same rectangle to the
	/// texture's dirty region.
	/// </summary>
	public class DirtyTexRect
	{
		Microsoft.DirectX.Direct3D.Texture t;
		System.Drawing.Rectangle dirtyRect;
		public DirtyTexRect(Microsoft.DirectX.Direct3D.Texture tex, System.Drawing.Rectangle rect)
		{
			t = tex;
			dirtyRect = rect;
		}
		public void MakeDirty()
		{
			t.AddDirtyRectangle(dirtyRect);
		}
	}
}
