/*
 * Animates a sprite by stepping across the columns of a sprite sheet. Update adds the elapsed
 * seconds to frameTime, and each time that reaches secondsPerFrame, AdvanceFrame moves Column on
 * by one and wraps at numberSpritesCol. The Column setter raises ColumnChanged with the previous
 * column only when the value changes. SourceRectangle then cuts out the current column's frame,
 * always at y 0.
 */
using System;
using System.Drawing;
using Microsoft.DirectX.Direct3D;

namespace Mellings
{
	/// <summary>
	/// A sprite drawn from a sheet of NumberSpritesCol frames of RenderSize, advancing a frame every SecondsPerFrame.
	/// </summary>
	public class AnimatedSprite : GraphicSprite
	{
		int column;
		int numberSpritesRow, numberSpritesCol;
		/// <summary>
		/// The default of 0.07 seconds gives about 14 frames a second.
		/// </summary>
		float secondsPerFrame = 0.07f;
		float frameTime;

		/// <summary>
		/// Occurs when the shown column changes; the args are ColumnChangedEventArgs.
		/// </summary>
		public event EventHandler ColumnChanged;

		public AnimatedSprite(SpriteTexture texture, Device device, int rows, int cols, Size renderSize, Transform worldTransform)
			: base(texture, device, renderSize, worldTransform)
		{
			numberSpritesRow = rows;
			numberSpritesCol = cols;
		}

		/// <summary>
		/// The sheet is loaded at frame size times the grid; for example, 32x40 frames in 4 columns
		/// and 2 rows load as 128x80.
		/// </summary>
		public AnimatedSprite(string fileName, Device device, int rows, int cols, Size renderSize, Transform worldTransform)
			: this(new SpriteTexture(device, fileName, new Size(renderSize.Width * cols, renderSize.Height * rows)), device, rows, cols, renderSize, worldTransform)
		{
		}

		public int Column
		{
			get{return column;}
			set
			{
				// Skipping equal values keeps ColumnChanged quiet when nothing moved, as when
				// there is only one column.
				if(value == column)
					return;
				int last = column;
				column = value;
				OnColumnChanged(new ColumnChangedEventArgs(last));
			}
		}
		public int NumberSpritesCol
		{
			get{return numberSpritesCol;}
			set{numberSpritesCol = value;}
		}
		public int NumberSpritesRow
		{
			get{return numberSpritesRow;}
			set{numberSpritesRow = value;}
		}
		public float SecondsPerFrame
		{
			get{return secondsPerFrame;}
			set{secondsPerFrame = value;}
		}

		protected virtual void OnColumnChanged(EventArgs e)
		{
			if(ColumnChanged != null)
				ColumnChanged(this, e);
		}

		/// <summary>
		/// Shows the next frame.
		/// </summary>
		protected virtual void AdvanceFrame()
		{
			// Goes through Column so the event fires; with 8 columns, column 7 wraps to 0, and 0
			// columns would throw DivideByZeroException.
			Column = (column + 1) % numberSpritesCol;
		}

		public void ResetFrame()
		{
			// Writes the field directly, so a reset raises no ColumnChanged.
			column = 0;
			frameTime = 0;
		}

		public override void Update(float elapsedTime)
		{
			base.Update(elapsedTime);
			frameTime += elapsedTime;
			// Only one frame advances per call, and the leftover time stays in frameTime; for
			// example, 0.2 seconds at 0.07 advances once and leaves 0.13, which advances again on
			// the next call.
			if(frameTime >= secondsPerFrame)
			{
				frameTime -= secondsPerFrame;
				AdvanceFrame();
			}
		}

		protected override Rectangle SourceRectangle
		{
			// Column c starts at c times the frame width; for example, column 3 of 32-wide frames
			// starts at x 96.
			get{return new Rectangle(RenderSize.Width * column, 0, RenderSize.Width, RenderSize.Height);}
		}
	}
}
