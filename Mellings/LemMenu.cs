/*
 * Runs the strip of controls below the level view. Buttons are laid out left to right in creation
 * order. A click either fires a command button, meaning one that has Text such as nuke or pause,
 * or makes a skill button the active one and copies its skill into activeFunction. Update counts
 * the level clock down while the game is not paused and raises GameOver once when it reaches zero.
 * drawMenu draws the buttons, then the clock in the slot after the last button, then the minimap
 * with a yellow outline of the part of the level in view.
 */
using System;
using System.Collections;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Mellings
{
	/// <summary>
	/// The menu bar under the play area: a button for each skill, nuke and pause, the clock and the minimap.
	/// </summary>
	public class LemMenu : IDisposable
	{
		public event EventHandler GameOver;
		public event EventHandler PauseClick;
		public event EventHandler NukeAllClick;
		public event EventHandler ButtonChanged;

		/// <summary>
		/// The skill a click on a melling gives; None when the chosen button has none left.
		/// </summary>
		public LemmingType activeFunction;

		Device device;
		Form1 parent;
		Size levelSize;
		LevelHandler levelHandler;
		/// <summary>
		/// Holds MenuButton objects; a button's index in this list fixes its x position through
		/// NextButtonPoint.
		/// </summary>
		ArrayList buttons = new ArrayList();
		/// <summary>
		/// Null until a skill button is first clicked.
		/// </summary>
		MenuButton activeButton;
		double timeLeft;
		/// <summary>
		/// Set when the clock runs out, so GameOver is raised only once and later Updates return
		/// early.
		/// </summary>
		bool over = false;
		Microsoft.DirectX.Direct3D.Font clockFont;
		Sprite mapSprite;
		UnanimatedSprite mapForeground, mapBackground;
		Rectangle mapRect;

		public LemMenu(Device device, Form1 parent, Size levelSize, double levelTime, LevelHandler levelHandler, InputHandler input)
		{
			this.device = device;
			this.parent = parent;
			this.levelSize = levelSize;
			this.levelHandler = levelHandler;
			timeLeft = levelTime;
			clockFont = new Microsoft.DirectX.Direct3D.Font(device, new System.Drawing.Font("Arial", 12, FontStyle.Bold));
		}

		/// <summary>
		/// Where the next button goes.
		/// </summary>
		Point NextButtonPoint
		{
			// Buttons sit 61 pixels apart starting at x 2, 15 pixels below the level view; for
			// example, the fourth button (Count 3) goes at x 185.
			get{return new Point(2 + buttons.Count * 61, levelHandler.RenderRect.Bottom + 15);}
		}

		public void createButton(string file, GraphicSprite activeSprite, Size size, LemmingType type, int count)
		{
			buttons.Add(new MenuButton(device, file, activeSprite, size, NextButtonPoint, type, count));
		}
		public void createButton(string file, string activeFile, Size size, LemmingType type, int count)
		{
			buttons.Add(new MenuButton(device, file, activeFile, size, NextButtonPoint, type, count));
		}
		public void CreateNukeAllButton()
		{
			MenuButton nuke = new MenuButton(device, SpriteTexture.FilePath + "buttons\\nuke.tga", SpriteTexture.FilePath + "buttons\\nuke.tga",
				new Size(60, 70), NextButtonPoint, "Nuke All");
			// Clicks on this button reach NukeAllClick through nuke_Click.
			nuke.Click += new EventHandler(nuke_Click);
			buttons.Add(nuke);
		}
		public void CreatePauseButton()
		{
			MenuButton pause = new MenuButton(device, SpriteTexture.FilePath + "buttons\\pause.tga", SpriteTexture.FilePath + "buttons\\pauseA.tga",
				new Size(60, 70), NextButtonPoint, "Pause");
			pause.Name = "pause";
			pause.Click += new EventHandler(pause_Click);
			buttons.Add(pause);
		}
		public void CreateMinimap(UnanimatedSprite foreground, UnanimatedSprite background, Size size)
		{
			mapForeground = foreground;
			mapBackground = background;
			// The map sits against the right edge of the window, with its top at the bottom of the
			// level view.
			mapRect = new Rectangle(new Point(parent.ScreenSize.Width - size.Width, levelHandler.RenderRect.Bottom), size);
			mapSprite = new Sprite(device);
		}

		/// <summary>
		/// Handles a click on the menu bar.
		/// </summary>
		public void processClick(Point p)
		{
			foreach(MenuButton b in buttons)
			{
				if(!b.Rectangle.Contains(p))
					continue;
				// A button with Text is a command: it fires its own click and leaves the active
				// skill unchanged.
				if(b.Text != null)
				{
					b.SimulateClick();
					return;
				}
				// Only one skill button is active at a time, so the previous one is switched off
				// first.
				if(activeButton != null)
					activeButton.Active = false;
				activeButton = b;
				b.Active = true;
				activeFunction = b.MyFunction;
				if(ButtonChanged != null)
					ButtonChanged(this, EventArgs.Empty);
				return;
			}
		}

		/// <summary>
		/// Command buttons are skipped; the first skill button of the type is returned, or null if
		/// there is none.
		/// </summary>
		MenuButton ButtonFor(LemmingType type)
		{
			foreach(MenuButton b in buttons)
				if(b.Text == null && b.MyFunction == type)
					return b;
			return null;
		}
		/// <summary>
		/// True while the skill's button has some left.
		/// </summary>
		public bool TypeLeft(LemmingType type)
		{
			// Checks only that a matching skill button exists; its count is not read here.
			return ButtonFor(type) != null;
		}
		/// <summary>
		/// Uses up one of a skill that makes no new melling (floater, exploder).
		/// </summary>
		public void RemoveLemming(LemmingType type)
		{
			// Needs both a skill button of this type and an active button, or a
			// NullReferenceException is thrown.
			ButtonFor(type).LemmingsLeft--;
			activeFunction = activeButton.MyFunction;
		}

		/// <summary>
		/// Runs the clock and the buttons; the clock stops while paused and raises GameOver at zero.
		/// </summary>
		public void Update(float lastTime)
		{
			// activeFunction is refreshed before the pause check, so it stays current while
			// paused.
			if(activeButton != null)
				activeFunction = activeButton.MyFunction;
			if(levelHandler.Paused || over)
				return;
			foreach(MenuButton b in buttons)
				b.Update(lastTime);
			timeLeft -= lastTime;
			// For example, 0.5 seconds left minus a 0.8-second frame clamps to 0 and ends the
			// level.
			if(timeLeft <= 0)
			{
				timeLeft = 0;
				over = true;
				if(GameOver != null)
					GameOver(this, EventArgs.Empty);
			}
		}

		public string TimeLeft
		{
			get
			{
				// Rounds up, so 0.2 seconds left still shows 0:01 and 75.3 seconds shows as 1:16.
				TimeSpan t = TimeSpan.FromSeconds(Math.Ceiling(timeLeft));
				return String.Format("{0:0}:{1:00}", (int)t.TotalMinutes, t.Seconds);
			}
		}

		public void drawMenu()
		{
			foreach(MenuButton b in buttons)
				b.draw();
			// NextButtonPoint now points just past the last button, so the clock follows however
			// many buttons exist.
			clockFont.DrawText(null, TimeLeft, new Rectangle(NextButtonPoint, new Size(38, 70)), DrawTextFormat.Center | DrawTextFormat.VerticalCenter, Color.White);
			// Without CreateMinimap, drawing stops after the clock.
			if(mapSprite == null)
				return;
			mapSprite.Begin(SpriteFlags.AlphaBlend);
			// Both layers are stretched over mapRect, background first so the foreground covers
			// it.
			mapSprite.Draw2D(mapBackground.SpriteTexture, Rectangle.Empty, mapRect, mapRect.Location, Color.White);
			mapSprite.Draw2D(mapForeground.SpriteTexture, Rectangle.Empty, mapRect, mapRect.Location, Color.White);
			mapSprite.End();
			//the part of the level in view
			Transform t = ModelManager.Singleton.WorldTransform;
			// Sprites are drawn at their location plus the world transform, so the view's left
			// edge is at -t.X in level pixels; for example, t.X of -400 in a 1600-wide level on a
			// 200-wide map gives 50 pixels in.
			int x = mapRect.X + (int)(-t.X * mapRect.Width / levelSize.Width);
			int y = mapRect.Y + (int)(-t.Y * mapRect.Height / levelSize.Height);
			int w = levelHandler.RenderRect.Width * mapRect.Width / levelSize.Width;
			// The height is capped at the level's height so the outline stays inside the map when
			// the view is taller than the level.
			int h = Math.Min(levelHandler.RenderRect.Height, levelSize.Height) * mapRect.Height / levelSize.Height;
			// Four one-pixel-wide clears draw the outline of the view rectangle.
			device.Clear(ClearFlags.Target, Color.Yellow, 1f, 0, new Rectangle[] {
				new Rectangle(x, y, w, 1), new Rectangle(x, y + h - 1, w, 1), new Rectangle(x, y, 1, h), new Rectangle(x + w - 1, y, 1, h) });
		}

		void nuke_Click(object sender, EventArgs e)
		{
			if(NukeAllClick != null)
				NukeAllClick(this, EventArgs.Empty);
		}
		void pause_Click(object sender, EventArgs e)
		{
			if(PauseClick != null)
				PauseClick(this, EventArgs.Empty);
		}

		public void Dispose()
		{
			foreach(MenuButton b in buttons)
				b.Dispose();
			clockFont.Dispose();
			// mapSprite exists only after CreateMinimap has run.
			if(mapSprite != null)
				mapSprite.Dispose();
		}
	}
}
