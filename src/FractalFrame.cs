/*
 * Represents a fractal generator as an ordered list of points whose consecutive pairs form line
 * segments, and renders it by recursive substitution. Each opaque segment is replaced by a copy of
 * the whole frame, transformed so its first and last points land on that segment's ends. Recursion
 * stops at short segments, a non-convergent frame or a depth cap. DrawFractal renders into a
 * cached bitmap, crops it to the drawn area and snapshots the points so NeedsRedrawing can decide
 * whether to reuse it. Close and Bisect compare and interpolate two frames, and ForceConvergence
 * hides the longest segments until the frame shrinks under recursion. The static fields (line
 * length, abort flags, pixel format) are shared by every frame.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace linefrac
{
	/// <summary>
	/// Point i supplies both a vertex and the style of the segment from point i to i+1: its Color,
	/// Transparent and Selected flags are read for that segment throughout.
	/// </summary>
	[Serializable]
	public class FractalFrame: prFractalPointCollection
	{
		#region Enums

		public enum ePanDirection { Left, Right, Up, Down }
		/// <summary>
		/// These values are cast to and from minLineLength, the pixel length below which a segment
		/// is drawn straight instead of being subdivided; Fine = 2 recurses until segments are
		/// shorter than 2 px.
		/// </summary>
		public enum RenderingFineness {Fine = 2, Medium = 5, Coarse = 8};

		#endregion

		#region Constructors

		/// <summary>
		/// -1 means nothing is highlighted; the index setters accept -1 as a valid value.
		/// </summary>
		public FractalFrame()
		{
			iHiliteLine=iHilitePoint=-1;
			bgndColor = Color.Black;
			keyFrame=false;

		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Paints rcFill except its overlap with rcExcept, as up to four bands. The top and bottom
		/// bands span the full width; the left and right bands are only as tall as the overlap, so
		/// corners are never painted twice. Example: rcFill 0,0-100,100 and rcExcept 20,30-60,70
		/// give a 100x30 top, a 100x30 bottom from y=70, a 20x40 left band at y=30 and a 40x40
		/// right band at x=60.
		/// </summary>
		public static void FillRectExceptRect( Graphics g, Brush b, Rectangle rcFill, Rectangle rcExcept)
		{
			Rectangle rcIntersection = rcFill;

			rcIntersection.Intersect(rcExcept);

			// Intersect leaves Rectangle.Empty when the two do not overlap, so the whole rectangle
			// is filled.
			if(rcIntersection.Equals(Rectangle.Empty))
			{
				g.FillRectangle(b, rcFill);
			}
			else
			{
				if(rcIntersection.Top > rcFill.Top)
				{
					g.FillRectangle(b,
						rcFill.Left ,rcFill.Top,
						rcFill.Width, rcIntersection.Top-rcFill.Top);
				}
				if(rcIntersection.Bottom < rcFill.Bottom)
				{
					g.FillRectangle(b,
						rcFill.Left, rcIntersection.Bottom,
						rcFill.Width, rcFill.Bottom-rcIntersection.Bottom);
				}
				if(rcIntersection.Left > rcFill.Left)
				{
					g.FillRectangle(b,
						rcFill.Left, rcIntersection.Top,
						rcIntersection.Left-rcFill.Left, rcIntersection.Height);
				}
				if(rcIntersection.Right < rcFill.Right)
				{
					g.FillRectangle(b,
						rcIntersection.Right, rcIntersection.Top,
						rcFill.Right-rcIntersection.Right, rcIntersection.Height);
				}
			}
		}

		/// <summary>
		/// Frames with fewer than two opaque segments count as convergent. Otherwise the longest
		/// opaque segment must be under 90% of the baseline, so every recursion level shrinks
		/// segments by at least that factor.
		/// </summary>
		public bool IsConvergent
		{
			get
			{
				if(this.NonTransparentSublineCount < 2)
				{
					return true;
				}
				return this.Convergance < 90;
			}
		}

		public prPoint CenterPoint
		{
			get
			{
				prPoint p = new prPoint(0,0);

				foreach(prFractalPoint fp in this)
				{
					p.X += fp.X;
					p.Y += fp.Y;
				}
				p.X /= Count;
				p.Y /= Count;
				return p;
			}
		}
		/// <summary>
		/// Midpoint of the first and last points in integer coordinates; the division truncates.
		/// </summary>
		public Point BaselineCenter
		{
			get
			{
				return new Point((this[0].Xi + this[Count - 1].Xi) / 2, (this[0].Yi + this[Count - 1].Yi) / 2);
			}
		}

		public float BaselineLength
		{
			get
			{
				return prPoint.Distance(this[0].X,
					this[0].Y, this[Count-1].X, this[Count-1].Y);
			}
		}

		/// <summary>
		/// Only segments 0..LastIndex-1 are examined, so the last point's Transparent flag never
		/// matters. The result is 0 when no segment is opaque.
		/// </summary>
		public float MaxNonTransparentSublineLength
		{
			get
			{
				float f=0;

				for(int i=0; i<LastIndex; i++)
				{
					if(!this[i].Transparent
						&& this[i].DistanceFrom(this[i+1].X, this[i+1].Y) > f)
					{
						f = this[i].DistanceFrom(this[i+1].X, this[i+1].Y);
					}
				}
				return f;
			}
		}
		/// <summary>
		/// Uses strict &gt;, so ties keep the earlier index. The result is 0 when no opaque segment
		/// has positive length, and that segment may be transparent; ForceConvergence checks for
		/// this.
		/// </summary>
		public int MaxNonTransparentSublineIndex
		{
			get
			{
				float f=0;
				int index=0;

				for(int i=0; i<LastIndex; i++)
				{
					if(!this[i].Transparent
						&& this[i].DistanceFrom(this[i+1].X, this[i+1].Y) > f)
					{
						f = this[i].DistanceFrom(this[i+1].X, this[i+1].Y);
						index = i;
					}
				}
				return index;
			}
		}
		public int NonTransparentSublineCount
		{
			get
			{
				int cnt = 0;

				for(int i=0; i<LastIndex; i++)
				{
					if(!this[i].Transparent)
						cnt++;
				}
				return cnt;
			}
		}
		/// <summary>
		/// Longest opaque segment as a percentage of the first-to-last distance. Example: a
		/// baseline of 100 and a longest segment of 45 give 45, which is convergent; a segment of
		/// 95 gives 95, which is not.
		/// </summary>
		public float Convergance
		{
			get
			{
				if(this.NonTransparentSublineCount < 2)
				{
					return 0;
				}
				return 100 * MaxNonTransparentSublineLength
					/ this[0].DistanceFrom((prPoint)this[LastIndex]);
			}
		}

		public virtual Color BackgroundColor
		{
			get
			{
				return bgndColor;
			}
			set
			{
				this.bgndColor = value;
			}
		}

		public PixelFormat BitmapFormat
		{
			get
			{
			return bitmapFormat;
			}
		}

		/// <summary>
		/// Any assignment, whatever its value, only clears the cached bitmap, so the next
		/// DrawFractal renders again.
		/// </summary>
		public Bitmap BitmapWhenDrawn
		{
			get
			{
				return bmpWhenDrawn;
			}
			set
			{
				bmpWhenDrawn=null;
			}
		}

		public Rectangle RectangleWhenDrawn
		{
			get
			{
				return this.rcWhenDrawn;
			}
		}

		public int LastIndex
		{
			get
			{
				return this.Count-1;
			}
		}

		/// <summary>
		/// The getter resets a stale index to -1 after points have been removed. The setter
		/// silently ignores values outside -1..Count-1.
		/// </summary>
		public int HiliteLineIndex
		{
			get
			{
				if(iHiliteLine >= this.Count)
				{
					iHiliteLine=-1;
				}
				return iHiliteLine;
			}
			set
			{
				if(value >= -1 && value<this.Count)
				{
					iHiliteLine = value;
				}
			}
		}

		public int HilitePointIndex
		{
			get
			{
				if(iHilitePoint >= this.Count)
				{
					iHilitePoint=-1;
				}
				return iHilitePoint;
			}
			set
			{
				if(value >= -1 && value<this.Count)
				{
					iHilitePoint = value;
				}
			}
		}

		/// <summary>
		/// Static, so changing it alters rendering for every frame, not just this one.
		/// </summary>
		public static RenderingFineness MinimumLineLength
		{
			get
			{
				return (RenderingFineness)minLineLength;
			}
			set
			{
				minLineLength = (int)value;
			}
		}


		/// <summary>
		/// With no bitmap, NeedsRedrawing returns true on its first check.
		/// </summary>
		public void ForceRedraw()
		{
			this.bmpWhenDrawn = null;
		}

		/// <summary>
		/// Returns true when the two frames are near enough that Bisect needs no intermediate
		/// frame. Background colors are checked first. With unequal counts, the longer frame's
		/// surplus points must all be close to the shorter frame's last point. With equal counts,
		/// on-screen points are checked pairwise, and then both frames are compared after scaling
		/// their baselines onto rcBounds' diagonal. Frames that are not accepted there fall through
		/// to a pairwise check over their common indices.
		/// </summary>
		public bool Close(FractalFrame ff, Rectangle rcBounds)
		{
			if(!prColorPoint.CloseColors(this.BackgroundColor, ff.BackgroundColor))
			{
				return false;
			}
			if(this.Count != ff.Count)
			{
				if(this.Count > ff.Count)
				{
					// The check starts at ff.LastIndex, so it includes the matching point.
					// Example: this has 5 points and ff has 3, so ff[2] is compared with this[2],
					// this[3] and this[4].
					if( ! ExcessPointsAllClose(ff[ff.LastIndex], this, ff.LastIndex))
					{
						return false;
					}
				}
				else
				{
					if( ! ExcessPointsAllClose(this[this.LastIndex], ff, this.LastIndex))
					{
						return false;
					}
				}
			}
			else
			{
				int i;

				for(i=0; i < ff.Count; i++)
				{
					// Only points that lie inside rcBounds in either frame are checked here, so
					// off-screen differences are ignored.
					if(rcBounds.Contains(new Point(ff[i].Xi, ff[i].Yi))
						|| rcBounds.Contains(new Point(this[i].Xi, this[i].Yi)))
					{
						// A mismatch is tolerated only if the prColorPoint comparison passes and,
						// for every point but the last, ff[i] is close in position to ff[i+1],
						// meaning its segment in ff has collapsed.
						if(!ff[i].Close(this[i]))
						{
							if(!((prColorPoint)(this[i])).Close(ff[i]))
							{
								return false;
							}
							if(i < ff.LastIndex && !((prPoint)ff[i]).Close(ff[i+1]))
							{
								return false;
							}
						}
					}
				}
				FractalFrame ffThis;
				FractalFrame ffOther;

				// The comparison works on clones so the Transform calls leave both frames
				// untouched.
				ffThis = this.Clone();
				ffThis.Transform(rcBounds.Left, rcBounds.Top, rcBounds.Right, rcBounds.Bottom);
				ffOther = ff.Clone();
				ffOther.Transform(rcBounds.Left, rcBounds.Top, rcBounds.Right, rcBounds.Bottom);
				bool fClose = true;

				for(i=0; i<ffThis.Count; i++)
				{
					if(!ffThis[i].Close(ffOther[i]))
					{
						fClose = false;
						break;
					}
				}
				if(fClose)
				{
					return true;
				}
			}
			// Equal-count frames that failed the scaled comparison, and unequal-count frames whose
			// surplus points passed, end here. Only the common indices are compared.
			for(int i=0; i < Math.Min(ff.Count, this.Count); i++)
			{
				if(!this[i].Close(ff[i]))
				{
					if(!((prColorPoint)(this[i])).Close(ff[i]))
					{
						return false;
					}
					if(i < ff.LastIndex && !((prPoint)ff[i]).Close(ff[i+1]))
					{
						return false;
					}
				}
			}
			return true;
		}


		/// <summary>
		/// A segment becomes selected only if its axis-aligned bounding box lies wholly inside rc;
		/// every other segment is deselected.
		/// </summary>
		public void SelectLinesInRectangle(Rectangle rc)
		{
			for(int i=0; i < this.Count - 1; i++)
			{
				Rectangle rcl = new Rectangle(
					Math.Min(this[i].Xi, this[i+1].Xi),
					Math.Min(this[i].Yi, this[i+1].Yi),
					Math.Abs(this[i].Xi - this[i+1].Xi),
					Math.Abs(this[i].Yi - this[i+1].Yi));

				this[i].Selected = rc.Contains(rcl);
			}
		}

		/// <summary>
		/// Builds a frame between this one and ffTarget by pairing points by index, or returns null
		/// when Close already holds. Surplus points of this frame are bisected toward the target's
		/// last point. A shorter result is padded by repeating its last point. The result is forced
		/// convergent and takes the average of the two background colors.
		/// </summary>
		public FractalFrame Bisect(FractalFrame ffTarget, Rectangle rcBounds)
		{
			prFractalPoint fp;
			FractalFrame ffNew = new FractalFrame();
			bool hasNextPoint = false;

			if(this.Close(ffTarget, rcBounds))
			{
				return null;
			}

			for(int i=0; i<this.Count; i++)
			{
				if(i < ffTarget.Count)
				{
					// Set when the previous segment changes transparency between the frames. The
					// current point is combined with ffNew[i-1] via Bisect. When that yields a
					// point, ffNew[i-1] is overwritten with a copy taking the target's
					// transparency, and fp itself is added below as ffNew[i].
					if(hasNextPoint)
					{
						fp = this[i].Bisect(ffTarget[i]);
						if(fp == null)
						{
							fp = ffTarget[i].Clone();
						}
						else
						{
							fp.Color = ffTarget[i].Color;
						}
						fp = fp.Bisect(ffNew[i-1]);
						if(fp !=null)
						{
							fp.Color = ffNew[i-1].Color;
							ffNew[i-1] = fp.Clone();
							ffNew[i-1].Transparent = ffTarget[i-1].Transparent;
						}
					}
					else // no next point
					{
						// When Bisect yields nothing, this frame's point is kept unchanged.
						fp = this[i].Bisect(ffTarget[i]);
						if(fp == null)
						{
							fp = this[i].Clone();
						}
					}
					// Carries to the next iteration whether segment i changes transparency and the
					// target's segment i has positive length.
					hasNextPoint = (this[i].Transparent != ffTarget[i].Transparent
						&& i<ffTarget.LastIndex
						&& !((prPoint)(ffTarget[i])).Close(ffTarget[i+1]));
				}
				else // I not < Target.Count
				{
					// This frame has more points than the target. A pending flag repeats the last
					// new point using the target's final transparency; otherwise the surplus point
					// is bisected toward the target's endpoint.
					if(hasNextPoint)
					{
						ffNew[ffNew.LastIndex].Transparent = ffTarget[i-1].Transparent;
						fp = ffNew[ffNew.LastIndex].Clone();
						hasNextPoint=false;
					}
					else
					{
						fp = this[i].Bisect(ffTarget[ffTarget.LastIndex]);
					}
				}
				if(fp != null)
				{
					ffNew.Add(fp);
				}
			}
			while(ffTarget.Count > ffNew.Count)
			{
				ffNew.Add(ffNew[ffNew.LastIndex].Clone());
			}
			// Interpolation can make one segment long relative to the baseline, so convergence is
			// restored before the frame is used.
			ffNew.ForceConvergence();
			ffNew.BackgroundColor = prColorPoint.AvgColor(this.BackgroundColor, ffTarget.BackgroundColor);
			return ffNew;
		}

		/// <summary>
		/// Mirrors each integer Y about Y: with Y = 100, Yi = 130 becomes 70.
		/// </summary>
		public virtual void FlipFrameVertically(int Y)
		{
			foreach(prFractalPoint fp in this)
			{
				fp.Yi = Y + (Y-fp.Yi);
			}
		}

		public virtual void FlipFrameHorizontally(int X)
		{
			foreach(prFractalPoint fp in this)
			{
				fp.Xi = X + (X-fp.Xi);
			}
		}



		/// <summary>
		/// Needs rcWhenDrawn to be current, so a stale frame is first rendered into its bitmap only
		/// (g is null) with culling off. The points are then shifted so the drawn area's center
		/// meets rcBounds' center.
		/// </summary>
		public virtual void Center(Rectangle rcBounds)
		{
			if(this.NeedsRedrawing(rcBounds))
			{
				bool SaveDrawBeyondBoundsFlag = this.fDrawBeyondBounds;
				this.fDrawBeyondBounds = true;
				this.DrawFractal(null, rcBounds);
				fDrawBeyondBounds = SaveDrawBeyondBoundsFlag;
			}

			Offset( ((rcBounds.Left+rcBounds.Right) / 2) - ((rcWhenDrawn.Left + rcWhenDrawn.Right) / 2),
				((rcBounds.Top+rcBounds.Bottom) / 2) - ((rcWhenDrawn.Top + rcWhenDrawn.Bottom) / 2));
		}

		/// <summary>
		/// Scales each point's distance from p: with xRatio 2, a point 10 right of p ends up 20
		/// right of it.
		/// </summary>
		public virtual void ZoomAboutPoint(prPoint p, float xRatio, float yRatio)
		{
			foreach(prFractalPoint fp in this)
			{
				fp.X += (fp.X - p.X) * (xRatio-1);
				fp.Y += (fp.Y - p.Y) * (yRatio-1);
			}
		}

		/// <summary>
		/// Repeatedly makes the longest opaque segment transparent. It ends either when the frame
		/// becomes convergent or when the chosen index is already transparent, meaning no opaque
		/// segment has length. Each pass removes one opaque segment, and fewer than two opaque
		/// segments always count as convergent, so the loop terminates.
		/// </summary>
		public virtual void ForceConvergence()
		{
			while(!this.IsConvergent)
			{
				int i = this.MaxNonTransparentSublineIndex;
				if(this[i].Transparent)
				{
					return;
				}
				this[i].Transparent = true;
			}
		}

		public FractalFrame Clone()
		{
			FractalFrame ffNew = new FractalFrame();

			this.Copy(ffNew);
			return ffNew;
		}

		/// <summary>
		/// Empties the target and fills it with cloned points. The hilite indices are copied only
		/// after the points are added, because their setters reject indices at or beyond Count.
		/// rcWhenDrawn, the snapshot and dispersion are not copied, and the target's bitmap
		/// reference is dropped.
		/// </summary>
		public void Copy(FractalFrame ffTarget)
		{
			while(ffTarget.Count > 0)
			{
				ffTarget.Remove(0);
			}
			ffTarget.bmpWhenDrawn = null;
			foreach(prFractalPoint fp in this)
			{
				ffTarget.Add(fp.Clone());
			}
			ffTarget.HiliteLineIndex = this.HiliteLineIndex;
			ffTarget.HilitePointIndex = this.HilitePointIndex;
			ffTarget.KeyFrame = this.keyFrame;
			ffTarget.BackgroundColor = this.BackgroundColor;
			ffTarget.fDrawBeyondBounds = this.fDrawBeyondBounds;
		}

		/// <summary>
		/// Shrinks rcNew along one axis to rcOld's aspect ratio, centered, then maps the first and
		/// last points from rcOld into it; Transform then scales the whole frame to match. Example:
		/// rcOld 100x50 and rcNew 400x100 give a width ratio of 4 against a height ratio of 2. The
		/// width becomes 100*100/50 = 200, shifted right by (400-200)/2 = 100.
		/// </summary>
		public virtual void XformToFit(Rectangle rcNew, Rectangle rcOld)
		{
			RectangleF rcNewF = new RectangleF(
				rcNew.Left, rcNew.Top,
				rcNew.Width, rcNew.Height);
			RectangleF rcOldF = new RectangleF(
				rcOld.Left, rcOld.Top,
				rcOld.Width, rcOld.Height);
			float space;

			if((rcNewF.Width/rcOldF.Width) > (rcNewF.Height/rcOldF.Height))
			{
				space = rcNewF.Width;
				rcNewF.Width = rcOldF.Width*rcNewF.Height/rcOldF.Height;
				rcNewF.Offset((space-rcNewF.Width)/2, 0);
			}
			else
			{
				space = rcNewF.Height;
				rcNewF.Height = rcOldF.Height*rcNewF.Width/rcOldF.Width;
				rcNewF.Offset(0, (space-rcNewF.Height)/2);
			}
			Transform(
				rcNewF.Left + (this[0].X - rcOldF.Left) * rcNewF.Width / rcOldF.Width,
				rcNewF.Top + (this[0].Y - rcOldF.Top) * rcNewF.Height / rcOldF.Height,
				rcNewF.Left + (this[LastIndex].X - rcOldF.Left) * rcNewF.Width / rcOldF.Width,
				rcNewF.Top + (this[LastIndex].Y - rcOldF.Top) * rcNewF.Height / rcOldF.Height);
		}

		/// <summary>
		/// Fits in two passes. A first fit uses an estimated square around the baseline. A coarse
		/// render with culling off then measures the real drawn rectangle, and a second fit uses
		/// that measurement.
		/// </summary>
		public virtual void XformToFit(Rectangle rcBounds)
		{
			Rectangle rcOld = CalcBoundaryRect((int)BaselineLength, BaselineCenter, null);

			XformToFit(rcBounds, rcOld);

			bmpWhenDrawn = null;
			RenderingFineness saveLineLength = (RenderingFineness)minLineLength;

			// 8 is the Coarse fineness, which keeps this measuring render cheap; the saved value
			// is restored afterwards.
			minLineLength = 8;
			bool saveDrawBeyondBoundsFlag = fDrawBeyondBounds;
			fDrawBeyondBounds = true;
			DrawFractal(null, rcBounds);
			fDrawBeyondBounds = saveDrawBeyondBoundsFlag;
			minLineLength = (int)saveLineLength;
			XformToFit(rcBounds, rcWhenDrawn);
		}

		/// <summary>
		/// Unlike Offset, also moves rcWhenDrawn so the recorded drawn area follows the points.
		/// </summary>
		public virtual void MoveBy(int dX, int dY)
		{
			foreach(prFractalPoint fp in this)
			{
				fp.Offset(dX, dY);
			}
			rcWhenDrawn.Offset(dX, dY);
		}

		/// <summary>
		/// An overload, not an override; it compares point by point with prFractalPoint.Equals.
		/// </summary>
		public bool Equals(FractalFrame ff)
		{
			if(this.Count != ff.Count)
				return false;
			for(int i=0; i<ff.Count; i++)
			{
				if(!this[i].Equals(ff[i]))
					return false;
			}
			return true;
		}

		public virtual void Offset(float dx, float dy)
		{
			foreach(prFractalPoint fp in this)
			{
				fp.Offset( dx, dy);
			}
		}

		/// <summary>
		/// Produces "KF " for key frames, then "Point i:" followed by each point's own dump.
		/// </summary>
		public string Dump()
		{
			System.Text.StringBuilder sbFractalDumpString = new System.Text.StringBuilder();
			int i=0;

			if(KeyFrame)
			{
				sbFractalDumpString.Append("KF ");
			}
			foreach(prFractalPoint fp in this)
			{
				sbFractalDumpString.AppendFormat("Point {0}:{1} ", i, fp.Dump());
				i++;
			}
			return sbFractalDumpString.ToString();
		}

		/// <summary>
		/// The points move opposite to the named direction: Right shifts them left by distance, Up
		/// shifts Y by +distance.
		/// </summary>
		public virtual void Pan(ePanDirection dir, float distance)
		{
			switch (dir)
			{
				case ePanDirection.Up:
					Offset(0, distance);
					break;
				case ePanDirection.Right:
					Offset(-distance, 0);
					break;
				case ePanDirection.Left:
					Offset(distance, 0);
					break;
				case ePanDirection.Down:
					Offset(0, -distance);
					break;
				default:
					break;
			}
		}

		public  virtual void Transform(float x0, float y0, float x1, float y1)
		{
			Transform(new prPoint( x0,  y0), new prPoint( x1,  y1));
		}
		/// <summary>
		/// Maps the frame so its first point lands on NewOrigin and its last on NewEndPoint. It
		/// translates the first point to zero, scales by the ratio of the new baseline length to
		/// the old, and rotates by the difference of their angles. It then translates to NewOrigin.
		/// Example: baseline (0,0)-(100,0) mapped onto (10,10)-(10,60) scales by 50/100 = 0.5 and
		/// rotates by the angle of (0,50). An empty frame is untouched, and a single point is only
		/// moved.
		/// </summary>
		public  virtual void Transform(prPoint NewOrigin, prPoint NewEndPoint)
		{
			float fromX = NewOrigin.X;
			float fromY = NewOrigin.Y;
			// Cloned so the Offset below does not move the caller's point.
			prPoint to = NewEndPoint.Clone();

			if(Count == 0)
				return;

			if(Count == 1)
			{
				this[0].X = fromX;
				this[0].Y = fromY;
				return;
			}

			float dX = -this[0].X;
			float dY = -this[0].Y;
			foreach( prFractalPoint fp in this)
			{
				fp.Offset(dX, dY);
			}

			// pOriginal is the last point object itself, so its Rho and Theta stay original only
			// as long as the loop below reaches it last.
			prPoint pOriginal = this[LastIndex];
		
			to.Offset( -fromX, -fromY);

			foreach( prFractalPoint fp in this)
			{
				fp.Tranform( to.Rho/pOriginal.Rho , to.Theta - pOriginal.Theta);
			}
			foreach( prFractalPoint fp in this)
			{
				fp.Offset(fromX,fromY);
			}
		}


		/// <summary>
		/// Rounds each coordinate to the nearest grid multiple by adding half a cell, then removing
		/// the remainder. Example: grid 10 and X = 37 become 42, and the remainder 2 is subtracted,
		/// leaving 40.
		/// </summary>
		public virtual void AlignToGrid(int gridSize)
		{
			foreach(prFractalPoint fp in this)
			{
				fp.X += gridSize/2;
				fp.Xi -= (int) (fp.X % gridSize);
				fp.Y += gridSize/2;
				fp.Yi -= (int) (fp.Y % gridSize);
			}
		}

		/// <summary>
		/// A linear scan where ties keep the lower index; an empty frame returns -1 with
		/// MinDistance left at float.MaxValue.
		/// </summary>
		public int IndexOfNearestPoint( float x, float y, out float MinDistance)
		{
			MinDistance = float.MaxValue;
			int iIndex=-1;
			int i;
			float tmpDist;

			for(i=0; i < Count; i++)
			{
				tmpDist = this[i].DistanceFrom(x,y);
				if(tmpDist < MinDistance)
				{
					MinDistance = tmpDist;
					iIndex = i;
				}
			}
			return iIndex;
		}
		/// <summary>
		/// Measures to each segment's midpoint, not to the segment itself; with fewer than two
		/// points it returns -1.
		/// </summary>
		public int IndexOfNearestLine( int x, int y, out float MinDistance)
		{
			MinDistance = float.MaxValue;
			int iIndex=-1;
			int i;
			float tmpDist;

			for(i=0; i < Count-1; i++)
			{
				tmpDist = prPoint.Distance(
					(this[i].X+this[i+1].X)/2,
					(this[i].Y+this[i+1].Y)/2,
					x, y);
				if(tmpDist < MinDistance)
				{
					MinDistance = tmpDist;
					iIndex = i;
				}
			}
			return iIndex;
		}


		/// <summary>
		/// If the cache is stale, renders into a full-size bitmap while painting progress onto g.
		/// The bitmap is then cropped to rcBounds intersected with the drawn area, and the drawn
		/// rectangle and a point snapshot are recorded. An aborted render leaves no cache. If the
		/// cache is fresh, the bitmap is blitted and the background is painted around it.
		/// </summary>
		public void DrawFractal(Graphics g, out Rectangle rcDrawn, Rectangle rcBounds)
		{
			Bitmap bmpNew;
			SolidBrush sbBack = new SolidBrush(bgndColor);

			if(this.NeedsRedrawing(rcBounds))
			{
				if(bmpWhenDrawn != null)
				{
					bmpWhenDrawn.Dispose();
				}
				bmpWhenDrawn = new Bitmap(rcBounds.Width, rcBounds.Height, bitmapFormat);
				// DrawFractalInternal calls ForceRedraw on abort, which nulls bmpWhenDrawn, so
				// this local is the only way left to dispose of the bitmap.
				Bitmap bmpDrawing = bmpWhenDrawn;
				Graphics gBmp = Graphics.FromImage(bmpWhenDrawn);
				gBmp.FillRectangle(sbBack, 0, 0, rcBounds.Width, rcBounds.Height);
				if(g != null)
				{
					g.FillRectangle(sbBack, rcBounds);
				}
				rcDrawn = Rectangle.Empty;
				DrawFractalPrep();
				this.DrawFractalInternal(g, gBmp,
					Color.Empty, 0, ref rcDrawn, rcBounds,
					maxRecursionDepth, bmpWhenDrawn);
				if(!fAbortDrawing)
				{
					rcWhenDrawn = rcDrawn;
					fpcWhenDrawn = this.Clone();
					Rectangle rcSize = rcBounds;
					rcSize.Intersect(rcDrawn);
					Rectangle rcNew = rcSize;
					rcSize.Offset( -rcSize.X, -rcSize.Y);
					// A Bitmap cannot have zero width or height, so an empty drawn area still gets
					// a 1x1 bitmap.
					if(rcSize.Width==0)
					{
						rcSize.Width=1;
					}
					if(rcSize.Height==0)
					{
						rcSize.Height=1;
					}
					bmpNew = new Bitmap(rcSize.Width, rcSize.Height, bitmapFormat);
					Graphics g1 = Graphics.FromImage(bmpNew);
					g1.FillRectangle(sbBack, 0, 0, rcSize.Width, rcSize.Height);
					if(bmpWhenDrawn != null)
					{
						g1.DrawImage(bmpWhenDrawn, rcSize, rcNew, GraphicsUnit.Pixel);
						bmpWhenDrawn.Dispose();
					}
					g1.Dispose();
					gBmp.Dispose();
					bmpWhenDrawn = bmpNew;
				}
				else
				{
					gBmp.Dispose();
					bmpDrawing.Dispose();
					ForceRedraw();
				}
			}
			else
			{
				if(g != null && bmpWhenDrawn != null && rcBounds.IntersectsWith(rcWhenDrawn))
				{
					// The destination starts at rcBounds' top-left (negatives clamped to 0), takes
					// the bitmap's size and is shifted by rcWhenDrawn's clamped top-left.
					Rectangle rcNew = Rectangle.FromLTRB(
						Math.Max(0,rcBounds.Left), Math.Max(0,rcBounds.Top),
						rcBounds.Right, rcBounds.Bottom);
					rcNew.Width = bmpWhenDrawn.Width;
					rcNew.Height = bmpWhenDrawn.Height;
					rcNew.Offset(
						Math.Max(0,rcWhenDrawn.Left),
						Math.Max(0,rcWhenDrawn.Top));
					FillRectExceptRect( g, new SolidBrush(bgndColor), rcBounds, rcNew);
					g.DrawImage(bmpWhenDrawn, rcNew,
						new Rectangle(0,0,bmpWhenDrawn.Width, bmpWhenDrawn.Height),
						GraphicsUnit.Pixel);
				}
			}
			sbBack.Dispose();
			// Every path reports rcWhenDrawn; after an abort this is still the previous render's
			// rectangle.
			rcDrawn = rcWhenDrawn;
		}

		/// <summary>
		/// Renders straight onto g at the requested fineness, without touching the cache. g is
		/// passed as the bitmap Graphics, so the first argument is null and the progress blits and
		/// abort polling are skipped. minLineLength is restored afterwards.
		/// </summary>
		public void DrawFractalDirect(Graphics g, Rectangle rcBounds, RenderingFineness rfDesired)
		{
			Rectangle rcDrawn = Rectangle.Empty;
			RenderingFineness lineLengthSave = (RenderingFineness)minLineLength;

			minLineLength = (int)rfDesired;
			DrawFractalPrep();
			DrawFractalInternal(null, g, Color.Empty, 0, ref rcDrawn, rcBounds,
				maxRecursionDepth, bmpWhenDrawn);
			minLineLength = (int)lineLengthSave;
		}
		public void DrawFractalDirect(Graphics g, Rectangle rcBounds)
		{
			DrawFractalDirect(g, rcBounds, (RenderingFineness)minLineLength);
		}

		/// <summary>
		/// The cache is stale when there is no bitmap, no snapshot, a changed point count, or a
		/// changed position or transparency. A bitmap smaller than rcWhenDrawn was cropped, so it
		/// is reusable only if its visible part under the new rcBounds matches the visible part of
		/// the drawn area.
		/// </summary>
		public bool NeedsRedrawing(Rectangle rcBounds)
		{
			if(this.bmpWhenDrawn == null)
			{
				return true;
			}
			if(this.fpcWhenDrawn==null || this.Count != fpcWhenDrawn.Count)
			{
				return true;
			}
			if(bmpWhenDrawn.Width < this.rcWhenDrawn.Width
				|| bmpWhenDrawn.Height < this.rcWhenDrawn.Height)
			{
				Rectangle rcIntersectionWhenDrawnBounds = rcWhenDrawn;
				rcIntersectionWhenDrawnBounds.Intersect(rcBounds);
				Rectangle rcbitmap = new Rectangle(0,0,bmpWhenDrawn.Width, bmpWhenDrawn.Height);

				rcbitmap.Offset(Math.Max(0, this.rcWhenDrawn.X), Math.Max(0, this.rcWhenDrawn.Y));
				rcbitmap.Intersect(rcBounds);
				if(!(rcbitmap).Equals(rcIntersectionWhenDrawnBounds))
				{
					return true;
				}
			}
			for(int i=0; i<Count; i++)
			{
				if(   ! this[i].Equals(fpcWhenDrawn[i])
				   || this[i].Transparent != fpcWhenDrawn[i].Transparent)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// A fast render at the Coarse length with a recursion cap of 2, or 3 when Convergance is
		/// at least 30.
		/// </summary>
		public void DrawPreviewFractal(Graphics g, Rectangle rcBounds)
		{
			Rectangle rcDrawn = Rectangle.Empty;
			RenderingFineness lineLengthSave = (RenderingFineness)minLineLength;

			minLineLength = 8;
			DrawFractalPrep();
			DrawFractalInternal(null, g, Color.Empty, 0, ref rcDrawn, rcBounds,
				this.Convergance < 30 ? 2 : 3, bmpWhenDrawn);
			minLineLength = (int)lineLengthSave; 
		}


		public void DrawFractal(Graphics g, Rectangle rcBounds)
		{
			Rectangle rcDrawn;

			DrawFractal(g, out rcDrawn, rcBounds);
		}

		/// <summary>
		/// Passes no bitmap Graphics and no bitmap, so lines go straight to g, with no progress
		/// blits and no abort polling.
		/// </summary>
		public void DrawFractalToDepth(Graphics g, Rectangle rcBounds, int depth)
		{
			Rectangle rcDrawn=Rectangle.Empty;

			DrawFractalPrep();
			DrawFractalInternal(g, null, Color.Empty, 0, ref rcDrawn, rcBounds,
				depth, null);
		}

		/// <summary>
		/// The area to repaint for segment index: the endpoints' bounding box, united with both
		/// point markers and inflated by the line's current thickness. index + 1 must be a valid
		/// point.
		/// </summary>
		public Rectangle EditLineRectangle( int index)
		{
			prFractalPoint p0, p1;
			int thickness = LineThicknessFromIndex(index);

			p0 = this[index];
			p1 = this[index+1];

			Rectangle rc = Rectangle.FromLTRB(Math.Min(p0.Xi, p1.Xi),
				Math.Min(p0.Yi, p1.Yi), Math.Max(p0.Xi, p1.Xi),
				Math.Max(p0.Yi, p1.Yi));
			rc = Rectangle.Union(rc, PointRectangle(index));
			rc = Rectangle.Union(rc, PointRectangle(index+1));
			rc.Inflate(thickness, thickness);
			return rc;
		}

		/// <summary>
		/// A square whose half-side is half the point's diameter; the highlighted point uses the
		/// larger diameter.
		/// </summary>
		public Rectangle PointRectangle( int index)
		{
			prFractalPoint p = this[index];
			int pointDiameter = PointDiameterFromIndex(index)/2;
			return Rectangle.FromLTRB(
				p.Xi - pointDiameter, p.Yi - pointDiameter,
				p.Xi + pointDiameter, p.Yi + pointDiameter);
		}

		public Rectangle PointsRectangle()
		{
			Rectangle rc = Rectangle.Empty;
			for(int i=0; i<this.Count; i++)
			{
				rc = Rectangle.Union(rc, PointRectangle(i));
			}
			return rc;
		}

		public bool KeyFrame
		{
			get
			{
				return this.keyFrame;
			}
			set
			{
				this.keyFrame = value;
			}
		}

		public bool AreAnyLinesSelected
		{
			get
			{
				foreach(prFractalPoint fp in this)
				{
					if(fp.Selected)
						return true;
				}
				return false;
			}
		}

		public bool AreAnyLinesNotSelected
		{
			get
			{
				foreach(prFractalPoint fp in this)
				{
					if(!fp.Selected)
						return true;
				}
				return false;
			}
		}
		public virtual void ClearSelection()
		{
			foreach(prFractalPoint fp in this)
			{
				fp.Selected = false;
			}
		}

		public virtual void SelectAllLines()
		{
			foreach(prFractalPoint fp in this)
			{
				fp.Selected=true;
			}
		}

		public virtual void ToggleAllSelection()
		{
			foreach(prFractalPoint fp in this)
			{
				fp.Selected = !fp.Selected;
			}
		}
		/// <summary>
		/// Sums the absolute RGB differences and ignores alpha. Black against (50,50,50) gives 150,
		/// which is over 127 and so contrasts.
		/// </summary>
		public static bool DoColorsContrast(Color c1, Color c2)
		{
			int numerator = Math.Abs(c1.R - c2.R)
				+ Math.Abs(c1.G - c2.G)
				+ Math.Abs(c1.B - c2.B);

			return numerator > 127;
		}
		/// <summary>
		/// Tries the inverse of c1, then the inverse of c2, then red, blue, green and white,
		/// accepting the first color that contrasts with both. Black is returned without any check.
		/// </summary>
		public static Color GetContrastingColor(Color c1, Color c2)
		{
			Color c;

			c = Color.FromArgb(255-c1.R, 255-c1.G, 255-c1.B);
			if (DoColorsContrast(c,c1) && DoColorsContrast(c,c2))
				return c;
			c = Color.FromArgb(255-c2.R, 255-c2.G, 255-c2.B);
			if (DoColorsContrast(c,c1) && DoColorsContrast(c,c2))
				return c;
			c = Color.FromName("Red"); if (DoColorsContrast(c,c1) && DoColorsContrast(c,c2)) return c;
			c = Color.FromName("Blue"); if (DoColorsContrast(c,c1) && DoColorsContrast(c,c2)) return c;
			c = Color.FromName("Green"); if (DoColorsContrast(c,c1) && DoColorsContrast(c,c2)) return c;
			c = Color.FromName("White"); if (DoColorsContrast(c,c1) && DoColorsContrast(c,c2)) return c;
			return Color.FromName("Black");
		}

		public void DrawPoints( Graphics g, int d)
		{
			Rectangle rcDraw = Rectangle.Empty;

			DrawPoints(g, d, ref rcDraw);
		}
		/// <summary>
		/// Reads the iHilitePoint field directly, bypassing the getter's range reset.
		/// </summary>
		private int PointDiameterFromIndex(int i)
		{
			int d;
			if(i == this.iHilitePoint)
			{
				d = this.hilitedEditPointDiameter;
			}
			else
			{
				d = this.editPointDiameter;
			}
			return d;

		}
		
		/// <summary>
		/// The diameters persist for later PointRectangle calls; the highlighted one is 1.5 times
		/// as large in integer arithmetic (8 gives 12).
		/// </summary>
		public void DrawPoints( Graphics g, int d, ref Rectangle rcDraw)
		{
			this.editPointDiameter = d;
			this.hilitedEditPointDiameter = d*3/2;
			DrawPoints( g, ref rcDraw);
		}
		public void DrawPoints( Graphics g)
		{
			Rectangle rcDraw = Rectangle.Empty;

			DrawPoints(g, ref rcDraw);
		}
		/// <summary>
		/// Every point is circled in white, and rcDraw grows to cover each marker. The first point
		/// also gets a cross and the last a square, marking the ends of the baseline.
		/// </summary>
		public void DrawPoints( Graphics g, ref Rectangle rcDraw)
		{
			int d;

			for(int i = 0; i < Count; i++)
			{
				d = PointDiameterFromIndex(i);
				this[i].DrawCircledPoint(g, d, Color.White);
				rcDraw = Rectangle.Union( rcDraw,
					Rectangle.FromLTRB(
						this[i].Xi - d/2, this[i].Yi - d/2,
						this[i].Xi + d/2, this[i].Yi + d/2));

			}
			if(Count > 0)
			{
				Pen p = new Pen(Color.White);
				prFractalPoint fp = this[0];

				d = PointDiameterFromIndex(0);
				g.DrawLine(p, fp.X, fp.Y - d/2, fp.X, fp.Y + d/2);
				g.DrawLine(p, fp.X - d/2, fp.Y, fp.X + d/2, fp.Y);
				fp = this[LastIndex];
				d = PointDiameterFromIndex(LastIndex);
				g.DrawRectangle(p, fp.Xi - d/2, fp.Yi - d/2, d, d);
			}
		}

		/// <summary>
		/// The thicknesses persist for EditLineRectangle; the highlighted line is twice as thick.
		/// </summary>
		public void DrawLines(Graphics g, int thickness)
		{
			editLineThickness = thickness;
			hilitedEditLineThickness = thickness * 2;
			DrawLines(g);
		}

		/// <summary>
		/// A selected segment is first drawn wide in a contrasting color and overdrawn in the
		/// background color, leaving an outline. The segment itself is drawn dashed when
		/// transparent. With more than two points, a translucent bar as long as the longest opaque
		/// segment runs from the first point along the baseline, with a dotted baseline over it.
		/// The bar's length against the baseline is what Convergance measures.
		/// </summary>
		public void DrawLines(Graphics g)
		{
			Pen p;
			int thickness;
			int i;
			float rho;
			prPoint delta;

			for(i = 0; i < LastIndex; i++)
			{
				thickness = LineThicknessFromIndex(i);

				if(this[i].Selected)
				{
					p = new Pen(new SolidBrush(GetContrastingColor(this.BackgroundColor, this[i].Color)), thickness+2);
					g.DrawLine(p, new Point(this[i].Xi, this[i].Yi), new Point(this[i+1].Xi, this[i+1].Yi));
					p = new Pen(new SolidBrush(BackgroundColor), thickness);
					g.DrawLine(p, new Point(this[i].Xi, this[i].Yi), new Point(this[i+1].Xi, this[i+1].Yi));
				}
				if( this[i].Transparent)
				{
					p = new Pen(new SolidBrush(this[i].Color), thickness);
					p.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
					p.DashPattern = new float[]{3,6};
					p.Width = p.Width = thickness;
					g.DrawLine(p, new Point(this[i].Xi, this[i].Yi), new Point(this[i+1].Xi, this[i+1].Yi));
				}
				else
				{
					g.DrawLine(new Pen(new SolidBrush(this[i].Color), thickness),
						new Point(this[i].Xi, this[i].Yi),
						new Point(this[i+1].Xi, this[i+1].Yi));
				}
			}
			if(Count>2)
			{
				p = new Pen(new SolidBrush(Color.White), 1);
				p.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
				p.Width = hilitedEditLineThickness;
				p.Color = Color.FromArgb(65, Color.White);
				rho = MaxNonTransparentSublineLength;
				delta = new prPoint(this[LastIndex].Xi - this[0].Xi,
					this[LastIndex].Yi - this[0].Yi);
				delta.Rho = rho;
				g.DrawLine(p, this[0].Xi, this[0].Yi,
					this[0].Xi + delta.Xi, this[0].Yi + delta.Yi);

				p.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
				p.DashPattern = new float[]{1,6};
				p.Width = 1;
				p.Color = Color.White; 
				g.DrawLine(p, new Point(this[0].Xi, this[0].Yi),
					new Point(this[LastIndex].Xi, this[LastIndex].Yi));
			}
		}

		/// <summary>
		/// Writes Version "1", PointCount, the background color, the drawn rectangle and one
		/// Point_i element per point. KeyFrame and the hilite indices are not written.
		/// </summary>
		public void XmlSerialize( string elemName, ref FractalXmlWriter fxw)
		{
			fxw.m_xmlTextWriter.WriteStartElement( elemName, "");
			fxw.m_xmlTextWriter.WriteAttributeString( "Version", "1");
			fxw.m_xmlTextWriter.WriteAttributeString( "PointCount",
				Count.ToString());
			fxw.WriteColorElement("BackgroundColor", bgndColor);
			fxw.WriteRectElement("RectWhenDrawn", rcWhenDrawn);
			for (int i=0; i<Count; i++)
			{
				this[i].XmlSerialize("Point_"+i, ref fxw);
			}
			fxw.m_xmlTextWriter.WriteEndElement();
		}

		/// <summary>
		/// Reads the layout XmlSerialize writes. It returns null for any other version or a point
		/// count below 1. The loaded frame is forced convergent.
		/// </summary>
		public static FractalFrame XmlDeserialize( System.Xml.XmlNode attr)
		{
			string Version = attr.Attributes["Version"].Value;

			if(Version != "1")
			{
				return null;
			}
			int cnt = int.Parse(attr.Attributes["PointCount"].Value);

			if(cnt < 1)
				return null;

			FractalFrame rtrnFF = new FractalFrame();

			rtrnFF.BackgroundColor =
				FractalXmlReader.ReadColor(attr.SelectSingleNode("BackgroundColor"));
			rtrnFF.rcWhenDrawn =
				FractalXmlReader.ReadRect(attr.SelectSingleNode("RectWhenDrawn"));

			for (int i=0; i<cnt; i++)
			{
				prFractalPoint fp =
					prFractalPoint.XmlDeserialize(attr.SelectSingleNode("Point_"+i));
				rtrnFF.Add ( fp );
			}

			rtrnFF.ForceConvergence();
			return rtrnFF;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Hard cap on recursion depth for full renders; lines at deeper levels are drawn straight.
		/// </summary>
		private const int maxRecursionDepth = 60;
		/// <summary>
		/// Checks ff's points from index to the end against fpModel.
		/// </summary>
		private bool ExcessPointsAllClose(prColorPoint fpModel, FractalFrame ff, int index)
		{
			for(int i=index; i<ff.Count; i++)
			{
				if(! fpModel.Close(ff[i]))
				{
					return false;
				}
			}
			return true;
		}


		private int LineThicknessFromIndex(int i)
		{
			int thickness;

			if(i == this.iHiliteLine)
			{
				thickness = hilitedEditLineThickness;
			}
			else
			{
				thickness = editLineThickness;
			}
			return thickness;
		}

		/// <summary>
		/// Estimates the square that the fractal drawn on a segment of baseLineLength, centered at
		/// center, occupies. After DrawFractalPrep, the first call computes dispersion. It starts
		/// with a radius of half the baseline around the baseline center and takes the farthest
		/// reach of any opaque segment (midpoint distance plus half its length). If that reach
		/// exceeds the radius, it is enlarged by a term proportional to that segment's length. A
		/// non-null g only draws these circles.
		/// </summary>
		private Rectangle CalcBoundaryRect(int baseLineLength, Point center, Graphics g)
		{
			// With fewer than three points, or with no opaque segment, a zero-size rectangle at
			// center is returned and dispersion stays 0.
			if(Count < 3)
			{
				return Rectangle.FromLTRB(center.X, center.Y, center.X, center.Y);
			}

			if( dispersion == 0)
			{
				float fDispersion = BaselineLength / 2;

				if(g != null)
				{
					g.DrawEllipse(new Pen(Color.Blue), BaselineCenter.X - fDispersion, BaselineCenter.Y - fDispersion, fDispersion*2, fDispersion*2);
				}

				float fDist;
				float maxDist = fDispersion;
				int cnt=0;
				Point ptLineCenter;
				float maxHalfLineLength = 0.0F;
				float fHalfLineLength = 0.0F;

				for(int i=0; i<Count-1; i++)
				{
					if(this[i].Transparent)
					{
						continue;
					}
					cnt++;
					ptLineCenter = new Point(
						(this[i].Xi + this[i+1].Xi)/2,
						(this[i].Yi + this[i+1].Yi)/2);
					fDist = prPoint.Distance( ptLineCenter.X, ptLineCenter.Y, BaselineCenter.X, BaselineCenter.Y);
					fHalfLineLength = prPoint.Distance( this[i].X, this[i].Y, this[i+1].X, this[i+1].Y)/2;
					float dist = fDist + fHalfLineLength;
					if(g != null)
					{
						g.DrawEllipse(new Pen(Color.Yellow), ptLineCenter.X - fHalfLineLength,
							ptLineCenter.Y - fHalfLineLength, fHalfLineLength*2, fHalfLineLength*2);
					}
					if(dist > maxDist)
					{
						maxDist = dist;
						maxHalfLineLength = fHalfLineLength;
					}
				}
				
				if(cnt==0)
				{
					return Rectangle.FromLTRB(center.X, center.Y, center.X, center.Y);
				}
				if(maxDist > fDispersion)
				{
					fDispersion = maxDist + maxHalfLineLength*2*maxDist/fDispersion;
					if(g != null)
					{
						g.DrawEllipse(new Pen(Color.Green), BaselineCenter.X - fDispersion, BaselineCenter.Y - fDispersion, fDispersion*2, fDispersion*2);
						g.DrawEllipse(new Pen(Color.Orange), BaselineCenter.X - maxDist, BaselineCenter.Y - maxDist, maxDist*2, maxDist*2);
					}
				}
				// Stored as a ratio of the radius to this frame's BaselineLength, so it scales to any
				// child segment. For a baseline of 100 and fDispersion 144, the ratio is 1.44, and a
				// 10 px segment later gets a square 14 px wide.
				dispersion = fDispersion / BaselineLength;
			}
			float dist2 = baseLineLength * dispersion / 2;

			return Rectangle.FromLTRB((int)(center.X - dist2), (int)(center.Y - dist2),
				(int)(center.X + dist2), (int)(center.Y + dist2));
		}

		/// <summary>
		/// Clears dispersion so the next CalcBoundaryRect recomputes it from the current point
		/// positions.
		/// </summary>
		private void DrawFractalPrep()
		{
			this.dispersion = 0;
		}

		/// <summary>
		/// The clock second of the last progress blit, shared by all frames; blits and abort polls
		/// happen only when the second changes or at depth 0.
		/// </summary>
		private static int secondStarted=0;
		/// <summary>
		/// Processes each opaque segment of this frame and skips it when its estimated square
		/// misses rcBounds, unless culling is off. At depth 0 a segment keeps its own color;
		/// deeper, it averages each channel with the parent color, so red (255,0,0) under blue
		/// (0,0,255) becomes (127,0,127). It then either draws the line and grows rcDrawn, or
		/// recurses into a clone mapped onto the segment.
		/// </summary>
		private void DrawFractalInternal(
			Graphics g,
			Graphics gBmp,
			Color parentColor,
			int depth,
			ref Rectangle rcDrawn,
			Rectangle rcBounds,
			int maxRecursionDepth,
			Bitmap bmpDrawTo)
		{
			Rectangle rcLineDrawn;
			float fLineLength;
			prFractalPoint fp0, fp1;
			Pen p = new Pen(Color.Red);

			fIsDrawingFractal = true;
			FractalFrame.fAbortDrawing=false;

			// IsConvergent reports true for such frames without comparing lengths, so they could
			// stop shrinking. A cap of -1 makes depth 0 draw straight lines.
			if(this.NonTransparentSublineCount < 2)
			{
				maxRecursionDepth = -1;
			}
			for(int i=0; i < LastIndex; i++)
			{
				fp0 = this[i];
				if(fp0.Transparent)
				{
					continue;
				}
				fp1 = this[i+1];
				fLineLength = fp0.DistanceFrom(fp1.X, fp1.Y);

				rcLineDrawn = CalcBoundaryRect((int)fLineLength,
					new Point( (int)((fp0.X + fp1.X)/2), (int)((fp0.Y + fp1.Y)/2)), null);

				if((   fDrawBeyondBounds
					|| rcBounds.IntersectsWith(rcLineDrawn)))
				{
					if(depth == 0)
					{
						p.Color = fp0.Color;
					}
					else
					{
						p.Color = Color.FromArgb( (parentColor.A + fp0.Color.A)/2,
							(parentColor.R + fp0.Color.R)/2, (parentColor.G + fp0.Color.G)/2,
							(parentColor.B + fp0.Color.B)/2);
					}

					if( fLineLength < minLineLength || !IsConvergent
						|| depth > maxRecursionDepth)
					{
						// A null bitmap Graphics means direct drawing onto g, as
						// DrawFractalToDepth does.
						if(gBmp == null)
						{
							g.DrawLine( p, fp0.Xi, fp0.Yi, fp1.Xi, fp1.Yi);
						}
						else
						{
							gBmp.DrawLine( p, fp0.Xi, fp0.Yi, fp1.Xi, fp1.Yi);
						}
						if(rcDrawn.IsEmpty)
						{
							rcDrawn = rcLineDrawn;
						}
						else
						{
							 rcDrawn = Rectangle.Union(rcDrawn, rcLineDrawn);
						}
					}
					else
					{
						// The clone carries every point's color and transparency, and Transform
						// fits its baseline onto the segment from fp0 to fp1.
						FractalFrame ffNext = this.Clone();
						ffNext.Transform((prPoint)(fp0.Clone()), (prPoint)(fp1.Clone()));
						ffNext.DrawFractalPrep();
						ffNext.DrawFractalInternal(
							g,
							gBmp,
							p.Color,
							depth + 1,
							ref rcDrawn,
							rcBounds,
							maxRecursionDepth,
							bmpDrawTo);
						// A nested call that set the shared abort flag makes each enclosing level
						// break out in turn.
						if(fAbortDrawing)
						{
							ForceRedraw();
							break;
						}
					}
					// Progress is copied to the screen only when rendering into a bitmap with a
					// screen Graphics as well.
					if(g != null && bmpDrawTo != null)
					{
						if(System.DateTime.Now.Second != FractalFrame.secondStarted || depth==0)
						{
							Rectangle rcInterm;

							try
							{
								rcInterm = rcBounds;
								rcInterm.Intersect(rcDrawn);
								// A GDI+ ExternalException during this progress copy is ignored,
								// and drawing continues.
								g.DrawImage(bmpDrawTo, rcInterm, rcInterm, GraphicsUnit.Pixel);
							}
							catch(System.Runtime.InteropServices.ExternalException )
							{
							}
							FractalFrame.secondStarted = System.DateTime.Now.Second;
							if(fAbortable)
							{
								// The result of MQHelper's DumpAllEvents sets the shared abort
								// flag.
								FractalFrame.fAbortDrawing = new MQHelper().DumpAllEvents();
								if(fAbortDrawing)
								{
									ForceRedraw();
									break;
								}
							}
						}
					}
				}
			}
			// Child frames are separate clones, so the top-level frame's flag is true during its
			// render and false once it returns.
			fIsDrawingFractal = (depth>0);
		}



		#endregion

		#region Static members
		/// <summary>
		/// The default of 5 is the Medium fineness.
		/// </summary>
		private static int minLineLength = 5;
		/// <summary>
		/// Reset at the start of every DrawFractalInternal call, nested calls included.
		/// </summary>
		public static bool fAbortDrawing = false;
		public static bool fAbortable = true;
		/// <summary>
		/// Pixel format for every cache bitmap, shared by all frames.
		/// </summary>
		public static PixelFormat bitmapFormat = PixelFormat.Format24bppRgb;

		#endregion

		#region Protected members
		protected Color bgndColor;

		#endregion

		#region Private members

		/// <summary>
		/// Snapshot of the points at the last completed render, which NeedsRedrawing compares
		/// against.
		/// </summary>
		private prFractalPointCollection fpcWhenDrawn;
		/// <summary>
		/// Cropped to the drawn area within the bounds, so it can be smaller than rcWhenDrawn.
		/// </summary>
		private Bitmap bmpWhenDrawn;
		private Rectangle rcWhenDrawn;
		private bool keyFrame;
		private int iHiliteLine;
		private int iHilitePoint;

		/// <summary>
		/// Defaults until DrawLines or DrawPoints store new sizes.
		/// </summary>
		private int editLineThickness = 3;
		private int hilitedEditLineThickness = 6;
		private int editPointDiameter = 8;
		private int hilitedEditPointDiameter = 12;
		/// <summary>
		/// When true, culling is off, so the measured drawn area covers the whole fractal.
		/// </summary>
		private bool fDrawBeyondBounds=false;
		/// <summary>
		/// Ratio of the bounding radius to the baseline length; 0 means it has not been computed
		/// since the last DrawFractalPrep.
		/// </summary>
		private float dispersion=0;

		public bool fIsDrawingFractal=false;
		#endregion
	}
}
