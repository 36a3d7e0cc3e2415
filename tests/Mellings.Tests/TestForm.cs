using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using LevelParser;
using Mellings;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game's window, with the keys, clicks and frames a player's session would give it.
/// </summary>
public class TestForm : Form1
{
	/// <summary>
	/// A 1 by 1 bitmap gives every frame something to paint on without a visible window.
	/// </summary>
	static Graphics graphics = Graphics.FromImage(new Bitmap(1, 1));

	static TestForm()
	{
		// Relative paths such as "data/" and textures resolve from the test binaries' folder,
		// wherever the runner starts.
		Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
	}

	public void Key(Keys k, bool release = true)
	{
		OnKeyDown(new KeyEventArgs(k));
		if (release)
			OnKeyUp(new KeyEventArgs(k));
	}

	public void Click(int x, int y, MouseButtons button = MouseButtons.Left)
	{
		// Only a press is sent; no release follows.
		OnMouseDown(new MouseEventArgs(button, 1, x, y, 0));
	}

	public void Frame()
	{
		OnPaint(new PaintEventArgs(graphics, ClientRectangle));
	}

	/// <summary>
	/// Draws frames until the condition holds; false if it did not within the seconds.
	/// </summary>
	public bool FramesUntil(Func<bool> condition, double seconds)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!condition())
		{
			// Time is checked before each frame, so frame counts vary with machine speed.
			if (watch.Elapsed.TotalSeconds > seconds)
				return false;
			Frame();
		}
		return true;
	}

	/// <summary>
	/// The game that Enter on the main menu started.
	/// </summary>
	public LevelHandler Game
	{
		// mainMenu is private to Form1, and GetField on TestForm would not find it, so the
		// declaring type is given.
		get { return (LevelHandler)Field(Field(this, typeof(Form1), "mainMenu"), null, "game"); }
	}

	/// <summary>
	/// Starts the game from the main menu, then the test level of that name, if any.
	/// </summary>
	public LevelHandler Start(string testLevel = null)
	{
		Key(Keys.Enter);
		if (testLevel != null)
			Game.BeginLevel(new MellingLevel("data/" + testLevel));
		return Game;
	}

	/// <summary>
	/// Makes a walker at a level point, walking right, as the L debug key does.
	/// </summary>
	public Melling Walker(int x, int y)
	{
		ModelManager.Singleton.CreateWalker(Game.Device, new Point(x, y));
		// CreateWalker returns nothing, so the new walker is found by a point inside its 32 by 41
		// sprite.
		return ModelManager.Singleton.GetMellingAtPoint(new Point(x + 16, y + 20));
	}

	public static object Field(object o, Type type, string name)
	{
		// A name that isn't found makes GetField return null and GetValue throw.
		return (type ?? o.GetType()).GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(o);
	}
}
