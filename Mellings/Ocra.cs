/*
 * A Walker that also acts as a collision object and leads a queue of walkers behind it. Any free
 * walker that touches its one-pixel centre strip joins the line, and its entries are added to the
 * parallel lists line, isInLine, followMe and placeInLine. Each update, placeInLine receives a
 * trail of the leader's past X positions: a new entry when it has covered lineSpacing or when it
 * turns, with the oldest entry dropped. Follower i steers toward entry Count - i - 1. placeInLine
 * holds one more entry than line, which joining and Dequeue both preserve.
 */
using System;
using System.Collections;
using System.Drawing;
using Microsoft.DirectX;

namespace Mellings
{
	/// <summary>
	/// Summary description for OcraClass.
	/// </summary>
	public class Ocra : Walker, ICollisionObject
	{
		readonly int lineSpacing = 10;
		ArrayList line = new ArrayList();
		ArrayList isInLine = new ArrayList();
		/// <summary>
		/// Trail of recorded leader X positions, oldest first; its length stays one more than
		/// line.Count.
		/// </summary>
		ArrayList placeInLine = new ArrayList();
		ArrayList followMe = new ArrayList();

		float nextPosition = 0;

		/// <summary>
		/// Shared by all Ocras so isFree can refuse a walker already queued behind another Ocra.
		/// </summary>
		static ArrayList ocra_list = new ArrayList();

		public Ocra(Melling s, SpriteTexture t):base(s,t)
		{
			ModelManager.Singleton.AddCollisionObject(this);
			ocra_list.Add(this);
			placeInLine.Add(Location.X);
		}

		public override float FallHeight
		{
			get{return z;}
			set{z = value;}
		}

		public override LemmingType Type
		{
			get{return LemmingType.Ocra;}
		}

		public override Melling ToLemmingType(LemmingType type)
		{
			return base.ToLemmingType (type);
		}

		/// <summary>
		/// Unregisters from collision checks and the shared list before the base death runs, so no
		/// new followers can join.
		/// </summary>
		protected override void OnDeath(DieEventArgs e)
		{
			ModelManager.Singleton.RemoveCollisionObject(this);
			MoveDirX = MoveDirection.Right;
			ocra_list.Remove(this);

			base.OnDeath (e);
		}

		public override void HandleCollDetection(CollisionDetector c, int maxPixelSlope, MovingEventArgs e)
		{
			// Saves the direction; if base collision handling turns the Ocra, the turning X is
			// recorded so followers walk to the turn point.
			tempDirX = MoveDirX;
			base.HandleCollDetection (c, maxPixelSlope, e);

			if(tempDirX != MoveDirX)
			{
				placeInLine.Add(Location.X);
				placeInLine.RemoveAt(0);

			}
		}


		/// <summary>
		/// A one-pixel-wide strip through the horizontal centre at full height, e.g. X = 100 and
		/// Width = 20 give a strip at X = 110.
		/// </summary>
		public Rectangle CollisionRect
		{
			get
			{
				Rectangle r = this.Rectangle;
				return new Rectangle(new Point(r.X + r.Width/2, r.Y),
					new Size(1, r.Height));
			}
		}

		/// <summary>
		/// Never stops other collision objects from being checked; joining walkers get a Death
		/// handler so they are removed from the line.
		/// </summary>
		public void HandleCollision(Melling melling, MovedEventArgs e, out bool stopCollChecking)
		{
			stopCollChecking = false;

			// Enqueue any lemming that has contact

			if(isFree(melling))
			{
				line.Add(melling);
				isInLine.Add(false);
				// Duplicates the oldest trail entry so placeInLine grows with line and existing
				// followers keep their target indices.
				placeInLine.Insert(0, placeInLine[0]);
				followMe.Add(true);
				
				melling.Death +=new DieEventHandler(Dequeue);
			}

		}

		public override void Update(float lastTime)
		{
			base.Update (lastTime);

			// Counts distance at half the move speed; at 10 the trail gains a point and drops its
			// oldest.
			nextPosition += lastTime * MoveSpeedX/2;

			if(nextPosition >= lineSpacing)
			{
				nextPosition = 0;
				placeInLine.Add(Location.X);
				placeInLine.RemoveAt(0);
			}

			for(int i = 0; i < line.Count; i++)
			{
				// set up followMe array
				if(i == 0)
				{
					// Follower 0 follows only when its Y lies within 1.5 × MaxPixelSlope of the
					// leader, which is 19.5 pixels with a slope of 13.
					followMe[i] = System.Math.Abs(((Melling)line[i]).Location.Y - Location.Y) <= 1.5*ModelManager.Singleton.MaxPixelSlope;
				}
					// if this one is close enough, and the last one follows, then this one follows
				else if(System.Math.Abs(((Melling)line[i]).Location.Y - ((Melling)line[i-1]).Location.Y) <= 1.5*ModelManager.Singleton.MaxPixelSlope && (bool)followMe[i-1])
				{
					// Later followers need the same Y closeness to the one ahead and an unbroken
					// chain of followers in front.
					followMe[i] = true;
				}
					// otherwise it doesn't follow
				else
					followMe[i] = false;

				// if it follows, do
				if((bool)followMe[i])
				{

					// set isInLine var
					if(System.Math.Abs((float)placeInLine[placeInLine.Count - i - 1] - ((Melling)line[i]).Location.X) < .5 * lastTime * MoveSpeedX)
					{
						// Within half a frame's movement of its trail target, the follower counts
						// as in line.
						isInLine[i] = true;
					}
				
					// perform the next step of movement: running or straighting out
					if(System.Math.Abs((float)placeInLine[placeInLine.Count - i - 1] - ((Melling)line[i]).Location.X) < 2 * lastTime * MoveSpeedX &&
						(bool)isInLine[i])
					{
						((Melling)line[i]).MoveDirX = MoveDirX;
						// While in line and within two frames' movement of its target, the
						// follower copies the leader's direction.
						isInLine[i] = true;
					}
					else if(((Melling)line[i]).Location.X > (float)placeInLine[placeInLine.Count - i - 1])
					{
						((Melling)line[i]).MoveDirX = MoveDirection.Left;
						// Otherwise it walks toward its target and is marked out of line until it
						// gets close again.
						isInLine[i] = false;
					}

					else if(((Melling)line[i]).Location.X< (float)placeInLine[placeInLine.Count - i - 1])
					{
						((Melling)line[i]).MoveDirX = MoveDirection.Right;
						isInLine[i] = false;
					}

				}
			}

		}

		/// <summary>
		/// Removes the dead follower's entries and the oldest trail point, keeping placeInLine one
		/// longer than line.
		/// </summary>
		private void Dequeue(object sender, DieEventArgs e)
		{
			int index = line.IndexOf(sender);

			line.RemoveAt(index);
			isInLine.RemoveAt(index);
			followMe.RemoveAt(index);
			placeInLine.RemoveAt(0);
		}

		private ArrayList Line
		{
			get{return line;}
		}

		/// <summary>
		/// Only a Walker that is not itself an Ocra and is in no Ocra's line can join.
		/// </summary>
		private bool isFree(Melling melling)
		{
			if(line.Contains(melling) || !(melling is Walker) || melling is Ocra)
				return false;

			foreach(Ocra o in ocra_list)
				foreach(Walker w in o.Line)
					if(w == melling)
						return false;

			return true;
		}
	}
}
