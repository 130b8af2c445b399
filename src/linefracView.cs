/*
 * Keeps an ordered list of fractal frames in which user-made key frames are separated by generated
 * in-between frames. It draws the list either as a grid of key-frame thumbnails or as an animation
 * that bounces back and forth. Key frames are addressed by their position among key frames, and
 * IndexFromKeyFrameIndex and KeyFrameIndexFromIndex convert between that and list positions. Every
 * edit through Add, Insert, Remove, the indexer setter or Clear discards the cached thumbnails, so
 * the next DrawEditView rebuilds them. Build fills gaps by repeated bisection, while XformToFit,
 * CenterMovie and XmlSerialize act on key frames only.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;


namespace linefrac
{
	/// <summary>
	/// A collection of FractalFrame objects
	/// 
	/// The getset property Item allows you to get or set any matching collection
	/// </summary>
	[Serializable()]
	public class FractalFrameCollection : System.Collections.CollectionBase
	{
		public virtual void Add(FractalFrame p)
		{
			List.Add(p);
		}

		public virtual void Insert(int index, FractalFrame p)
		{
			// An index equal to Count is rejected, so appending must go through Add, and an empty
			// collection rejects every Insert.
			if ((index > (Count - 1)) || (index < 0))
				throw new System.ArgumentException("Index out of range", "index");

			List.Insert(index, p);
		}

		public virtual void Remove(int index)
		{
			if ((index > (Count - 1)) || (index < 0))
				throw new System.ArgumentException("Index out of range", "index");

			List.RemoveAt(index);
		}

		public virtual FractalFrame this[int index]
		{
			get
			{
				if ((index > (Count - 1)) || (index < 0))
					throw new System.ArgumentException("Index out of range", "index");
				FractalFrame p = ((FractalFrame)List[index]);
				return p;
			}
			set
			{
				if ((index > (Count - 1)) || (index < 0))
					throw new System.ArgumentException("Index out of range", "index");

				List[index] = value;
			}
		}
	}

	/// <summary>
	/// Store a set of FractalFrame objects so we can animate between them
	/// </summary>
	[Serializable()]
	public class FractalMovie : FractalFrameCollection
	{
		/// <summary>
		/// Each grid cell holds a 100-pixel thumbnail with a 10-pixel margin on every side.
		/// </summary>
		const int	frameWidth = 100;
		const int	frameHeight = 100;
		const int	frameSpacing = 10;

		/// <summary>
		/// Both hold key-frame indices rather than list positions, with -1 meaning none;
		/// DrawEditView outlines them in red and green.
		/// </summary>
		int			iCurrentKeyFrame;
		int			iHiliteKeyFrame;

		/// <summary>
		/// Playback cursor as a list position plus a direction; playback bounces between the first
		/// and last frames.
		/// </summary>
		int			iRealIndexPlay;
		bool		fPlayForward;

		/// <summary>
		/// One cached thumbnail per key frame, indexed by key-frame index; null means the next
		/// DrawEditView must rebuild them.
		/// </summary>
		Bitmap[]	abmpEditViews;

		public FractalMovie() : base()
		{
			iCurrentKeyFrame = -1;
			iHiliteKeyFrame = -1;
			iRealIndexPlay = 0;
			fPlayForward = true;

			abmpEditViews = null;
		}

		public int BuildFrame
		{
			get
			{
				return iRealIndexPlay;
			}
		}

		public int CurrentKeyFrame
		{
			get
			{
				return iCurrentKeyFrame;
			}

			set
			{
				// Any out-of-range value, not just -1, becomes -1; KeyFrameCount rescans the list
				// on each check.
				if ((value < 0) || (value >= KeyFrameCount))
				{
					iCurrentKeyFrame = -1;
				}
				else
				{
					iCurrentKeyFrame = value;
				}
			}
		}

		public int KeyFrameCount
		{ 
			get
			{
				int	i = 0;

				foreach (FractalFrame f in this)
				{
					if (f.KeyFrame)
					i++;
				}

				return i;
			}
		}

		public int HiliteKeyFrame
		{
			get
			{
				return iHiliteKeyFrame;
			}

			set
			{
				if ((value < 0) || (value >= KeyFrameCount))
				{
					iHiliteKeyFrame = -1;
				}
				else
				{
					iHiliteKeyFrame = value;
				}
			}
		}

		public void ForceRedraw()
		{
			foreach(FractalFrame f in this)
			{
				f.ForceRedraw();
			}
		}

		/// <summary>
		/// Counts down key frames while walking the list. For flags K,n,K,n,K, index 2 gives
		/// position 4. A negative index or one past the last key frame never reaches zero and
		/// returns Count.
		/// </summary>
		public int IndexFromKeyFrameIndex(int KeyFrameIndex)
		{
			int	iRealIndex = 0;

			foreach (FractalFrame f in this)
			{
				if (f.KeyFrame)
				{
					if (KeyFrameIndex == 0)
					break;

					KeyFrameIndex--;
				}
				iRealIndex++;
			}
			return iRealIndex;
		}

		public FractalMovie CloneKeyFrames()
		{
			FractalMovie	fm = new FractalMovie();

			// KeyFrameCount and IndexFromKeyFrameIndex each rescan the list on every pass; the
			// result holds clones of the key frames only, in order.
			for (int i = 0; i < KeyFrameCount; i++)
			{
				fm.Add(this[IndexFromKeyFrameIndex(i)].Clone());
			}

			return fm;
		}

		/// <summary>
		/// Returns the number of key frames strictly before the position, so a key frame maps to
		/// its own index and an in-between frame maps to the key frame after it. For K,n,K,n,K,
		/// position 2 gives 1 and position 3 gives 2.
		/// </summary>
		public int KeyFrameIndexFromIndex(int RealIndex)
		{
			int	iKeyFrameIndex = 0;

			foreach (FractalFrame f in this)
			{
				if (f.KeyFrame)
				{
					if (RealIndex == 0)
						break;
					iKeyFrameIndex++;
				}
				RealIndex--;
				if (RealIndex < 0)
				break;
			}

			return iKeyFrameIndex;
		}

		public int KeyFrameIndexOfEditingFrameAt(int x, int y, Rectangle rcBounds)
		{
			// For a width of 500 there are 4 cells across, so the point (250,130) gives column 2,
			// row 1 and index 6. Neither the bounds nor whether a key frame exists there is
			// checked.
			int KeyFramesAcross = rcBounds.Width / (frameWidth + frameSpacing + frameSpacing);

			int	KeyFrameColumn = x / (frameWidth + frameSpacing + frameSpacing);
			int	KeyFrameRow = y / (frameHeight + frameSpacing + frameSpacing);
			int KeyFrameIndex;
			KeyFrameIndex = (KeyFrameRow * KeyFramesAcross) + KeyFrameColumn;

			
			return KeyFrameIndex;
		}

		/// <summary>
		/// Gives an empty rectangle for -1 or an index with no key frame. Each thumbnail is inset by
		/// frameSpacing within its 120-pixel cell.
		/// </summary>
		public Rectangle EditViewRectangle(Rectangle rcBounds, int KeyFrameIndex)
		{
			Rectangle	rcResult;
			int			iRealIndex = IndexFromKeyFrameIndex(KeyFrameIndex);

			// A KeyFrameIndex of -1 or one past the end maps to Count, so the Count test guards
			// the indexer.
			if ((KeyFrameIndex != -1) && (iRealIndex < Count) && (this[iRealIndex].KeyFrame))
			{
				// Bounds narrower than 120 pixels give 0 cells across and the division throws.
				// Index 6 at width 500 yields the rectangle (250,130,100,100), matching the hit
				// test.
				int KeyFramesAcross = rcBounds.Width / (frameWidth + frameSpacing + frameSpacing);

				int	Row = KeyFrameIndex / KeyFramesAcross;
				int	Column = KeyFrameIndex % KeyFramesAcross;

				rcResult = new Rectangle(frameSpacing, frameSpacing, frameWidth, frameHeight);
				rcResult.Offset((frameWidth+frameSpacing+frameSpacing)*Column, (frameHeight+frameSpacing+frameSpacing)*Row);
			}
			else
				rcResult = Rectangle.Empty;

			return rcResult;
		}

		public Rectangle EditViewRectangleArea(Rectangle rcBounds, int KeyFrameIndex)
		{
			Rectangle	rcResult = EditViewRectangle(rcBounds, KeyFrameIndex);

			// Grows to the whole 120-pixel cell; an empty rectangle becomes (-10,-10,20,20).
			rcResult.Inflate(frameSpacing, frameSpacing);

			return rcResult;
		}

		public void DrawEditView(Graphics g, Rectangle rcBounds, Rectangle rcClip)
		{
			bool		fNeedToSetupBitmaps = false;
			int			iKeyFrameIndex = 0;
			Rectangle	rcFrame;
			Rectangle	rcSource;

			Pen		penWhite = new Pen(Color.White, 1.0f);
			Pen		penRed = new Pen(Color.Red, 2.0f);
			Pen		penGreen = new Pen(Color.Green, 2.0f);

			Brush	brushWhite = new SolidBrush(Color.White);
			Font	fntView = new Font("Arial", 8);

			// Key frame 0's rectangle, moved to the origin, sizes every thumbnail bitmap; with no
			// key frames it is empty and nothing is drawn.
			rcSource = EditViewRectangle(rcBounds, iKeyFrameIndex);
			rcSource.Offset(-rcSource.Left, -rcSource.Top);

			if (abmpEditViews == null)
			{
				// The array is sized by the key-frame count at rebuild time, which every edit
				// keeps in step by clearing the cache.
				abmpEditViews = new Bitmap[KeyFrameCount];
				fNeedToSetupBitmaps = true;
			}

			foreach (FractalFrame f in this)
			{
				FractalFrame	fr;
				Graphics		g2;

				if (f.KeyFrame)
				{
					if (fNeedToSetupBitmaps)
					{
						abmpEditViews[iKeyFrameIndex] = new Bitmap(rcSource.Width,
							rcSource.Height,
							FractalFrame.bitmapFormat);
						g2 = Graphics.FromImage(abmpEditViews[iKeyFrameIndex]);
						Brush brushBack = new SolidBrush(f.BackgroundColor);
						g2.FillRectangle(brushBack, rcSource);

						// Drawing into a scaled clone leaves the stored frame's geometry
						// untouched.
						fr = f.Clone();
						fr.XformToFit(rcSource);
	                
						fr.DrawPreviewFractal(g2, rcSource);
						fr.DrawLines(g2, 2);
						fr.DrawPoints(g2, 3);

						g2.DrawString("Frame " + iKeyFrameIndex.ToString(), fntView, brushWhite, rcSource);
						g2.Dispose();
						brushBack.Dispose();
					}

					rcFrame = EditViewRectangle(rcBounds, iKeyFrameIndex);
					
					// Cells outside the clip are not painted, but their bitmaps are still built.
					if (rcFrame.IntersectsWith(rcClip))
					{
						g.DrawImage(abmpEditViews[iKeyFrameIndex], rcFrame, rcSource, GraphicsUnit.Pixel);

						// The plain white outline is skipped for the current and highlighted
						// frames; green sits 2 pixels out and red 4, so both can show together.
						if ((iCurrentKeyFrame != iKeyFrameIndex) && (iHiliteKeyFrame != iKeyFrameIndex))
						g.DrawRectangle(penWhite, rcFrame);

						rcFrame.Inflate(2, 2);
						if (iHiliteKeyFrame == iKeyFrameIndex)
							g.DrawRectangle(penGreen, rcFrame);

						rcFrame.Inflate(2, 2);
						if (iCurrentKeyFrame == iKeyFrameIndex)
							g.DrawRectangle(penRed, rcFrame);
					}

					// Advances only on key frames, keeping it aligned with the cache index.
					iKeyFrameIndex++;
				}
			}

			penWhite.Dispose();
			penRed.Dispose();
			penGreen.Dispose();
			brushWhite.Dispose();
			fntView.Dispose();
		}

		public bool DrawNextFrame(Graphics g, Rectangle rcBounds)
		{
			// An empty movie throws from the indexer. It returns true only when a forward pass
			// reaches the last frame; a single frame alternates true and false.
			this[iRealIndexPlay].DrawFractal(g, rcBounds);

			if (fPlayForward)
			{
				iRealIndexPlay++;

				if (iRealIndexPlay >= (Count - 1))
				{
					iRealIndexPlay = Count - 1;
					fPlayForward = false;
					return true;
				}
			}
			else
			{
				iRealIndexPlay--;

				if (iRealIndexPlay <= 0)
				{
					iRealIndexPlay = 0;
					fPlayForward = true;
				}
			}

			return false;
		}

		public bool DrawNextPreviewFrame(Graphics g, Rectangle rcBounds, bool fBaseLineOnly)
		{
			if (!fBaseLineOnly)
			this[iRealIndexPlay].DrawPreviewFractal(g, rcBounds);
			else
			{
				this[iRealIndexPlay].DrawLines(g, 4);
				this[iRealIndexPlay].DrawPoints(g, 7);
			}

			if (fPlayForward)
			{
				// Steps six frames but clamps at each end, so both ends are still drawn: with 10
				// frames the order is 0, 6, 9, 3, 0.
				iRealIndexPlay+=6;

				if (iRealIndexPlay >= (Count - 1))
				{
					iRealIndexPlay = Count - 1;
					fPlayForward = false;
					return true;
				}
			}
			else
			{
				iRealIndexPlay-=6;

				if (iRealIndexPlay <= 0)
				{
					iRealIndexPlay = 0;
					fPlayForward = true;
				}
			}

			return false;
		}

		public void Clear()
		{
			// Declared without override, so it hides CollectionBase.Clear, and only calls through
			// a FractalMovie reference reset the cursor and cache.
			base.Clear();

			iRealIndexPlay = 0;
			HiliteKeyFrame = -1;
			CurrentKeyFrame = -1;

			abmpEditViews = null;	// needs setting up.
		}

		public override void Add(FractalFrame p)
		{
			abmpEditViews = null;	// needs setting up.
			base.Add(p);
		}

		public override void Insert(int realIndex, FractalFrame p)
		{
			iHiliteKeyFrame = -1;

			if (p.KeyFrame)
			{
				// This shift uses positions from before the list changes, so it must run first.
				if ((iCurrentKeyFrame > -1) && (IndexFromKeyFrameIndex(iCurrentKeyFrame) >= realIndex))
				iCurrentKeyFrame++;

				// we can't have two KeyFrames next to each other, so kill anything in the way.

				int	iKeyFrame = KeyFrameIndexFromIndex(realIndex);
				// The gap before the following key frame is emptied, and the position is
				// recomputed so the new frame lands just before that key frame. For K0,n,n,K1,
				// inserting a key frame at 2 removes both in-betweens and inserts at 1, giving
				// K0,new,K1. Non-key inserts skip this step, which AddNonKeyFrames relies on.
				if (iKeyFrame >= 0)
				{
					DropNonKeyFrames(iKeyFrame);

					realIndex = IndexFromKeyFrameIndex(iKeyFrame);
				}
			}

			base.Insert(realIndex, p);

			abmpEditViews = null;	// needs setting up.
		}

		public override void Remove(int realIndex)
		{
			iHiliteKeyFrame = -1;

			if (this[realIndex].KeyFrame)
			{
				// If the removed frame is the current one, the current key frame becomes the
				// previous one, or -1.
				if ((iCurrentKeyFrame > -1) && (IndexFromKeyFrameIndex(iCurrentKeyFrame) >= realIndex))
				iCurrentKeyFrame--;

				// We've deleted a key frame, so we need to kill any non-keyframes too.  Otherwise
				// we'll end up with two keyframes next to each other, which is wrong.
				int	iKeyFrame = KeyFrameIndexFromIndex(realIndex);
				// This is the removed key frame's own index; its neighbouring in-betweens are
				// dropped first, then it is removed at its recomputed position.
				if (iKeyFrame >= 0)
				{
					DropNonKeyFrames(iKeyFrame);

					realIndex = IndexFromKeyFrameIndex(iKeyFrame);
				}
			}

			base.Remove(realIndex);

			abmpEditViews = null;	// needs setting up.

			// Keeps the cursor on a valid frame; it becomes -1 once the list is empty.
			if (iRealIndexPlay > (Count - 1))
			iRealIndexPlay = Count - 1;
		}

		public override FractalFrame this[int index]
		{
			set
			{
				// The base setter bounds-checks the index, and the getter is inherited unchanged.
				base[index] = value;

				abmpEditViews = null;	// needs setting up.
			}
		}

		public void DropNonKeyFrames(int KeyFrameIndex)
		{
			// Removes the run of in-between frames directly after and then directly before the key
			// frame, stopping at neighbouring key frames. Each removal goes through the overridden
			// Remove.
			int iFractalIndex = IndexFromKeyFrameIndex(KeyFrameIndex);

			if (iFractalIndex >= 0)
			{
				// run forwards from current keyframe.
				while (iFractalIndex < (Count-1))
				{
					if (this[iFractalIndex+1].KeyFrame)
						break;

					Remove(iFractalIndex+1);
				}

				// run backwards from current kyeframe.
				while (iFractalIndex > 1)
				{
					if (this[iFractalIndex-1].KeyFrame)
						break;

					iFractalIndex--;
					Remove(iFractalIndex);
				}
			}
		}

		public void DropAllNonKeyFrames()
		{
			// Walking backwards keeps removals from shifting positions not yet visited.
			for (int i = Count-1; i >= 0; i--)
			{
				if (!this[i].KeyFrame)
				Remove(i);
			}
		}

		public void Build(System.Drawing.Rectangle rcBounds)
		{
			// Rewinds playback only when frames were actually added.
			if (AddNonKeyFrames(rcBounds))
			iRealIndexPlay = 0;
		}

		private Rectangle GetMovieDrawingBounds(Rectangle rcBounds)
		{
			Rectangle	rcResult = Rectangle.Empty;

			foreach (FractalFrame f in this)
			{
				// Key frames that report needing a redraw are drawn with a null Graphics before
				// RectangleWhenDrawn is read. In-between frames also count toward the union.
				if (f.KeyFrame && f.NeedsRedrawing(rcBounds))
				{
					f.DrawFractal(null, rcBounds);
				}

				if (!f.RectangleWhenDrawn.IsEmpty)
				{
					// A union with Empty would pull in the origin, so the first non-empty
					// rectangle seeds the result.
					if (rcResult.IsEmpty)
					rcResult = f.RectangleWhenDrawn;
					else
					rcResult = Rectangle.Union(rcResult, f.RectangleWhenDrawn);
				}
			}

			return rcResult;
		}

		public void XformToFit(Rectangle rcBounds)
		{
			Rectangle	rcMoviebounds = GetMovieDrawingBounds(rcBounds);

			// Bounds are measured before the in-betweens are dropped, and afterwards they stay
			// gone until AddNonKeyFrames runs again.
			DropAllNonKeyFrames();

			foreach (FractalFrame f in this)
			{
				f.XformToFit(rcBounds, rcMoviebounds);
			}
		}

		public void CenterMovie(Rectangle rcBounds)
		{
			Rectangle	rcMoviebounds = GetMovieDrawingBounds(rcBounds);

			// Bounds spanning 0 to 400 and a movie spanning 100 to 200 give 200 minus 150, so the
			// offset is 50; halves truncate.
			int			xOffset = (rcBounds.Right + rcBounds.Left)/2 - (rcMoviebounds.Right + rcMoviebounds.Left)/2;
			int			yOffset = (rcBounds.Top + rcBounds.Bottom)/2 - (rcMoviebounds.Top + rcMoviebounds.Bottom)/2;

			DropAllNonKeyFrames();

			foreach (FractalFrame f in this)
			{
				f.MoveBy(xOffset, yOffset);
			}
		}

		public void XmlSerialize(string elemName, ref FractalXmlWriter fxw)
		{
			fxw.m_xmlTextWriter.WriteStartElement(elemName);
			
			fxw.m_xmlTextWriter.WriteAttributeString("Version", "1");

			// Writing from a key-frame-only copy makes Frame_0 to Frame_n-1 consecutive key
			// frames, and Count tells XmlDeserialize how many to look up.
			FractalMovie	fr = CloneKeyFrames();

			fxw.m_xmlTextWriter.WriteAttributeString("Count", fr.Count.ToString());

			fxw.m_xmlTextWriter.WriteStartElement("Frames");
			for (int i = 0; i < fr.Count; i++)
			{
				fr[i].XmlSerialize("Frame_"+i.ToString(), ref fxw);
			}
			fxw.m_xmlTextWriter.WriteEndElement();	// frames
			fxw.m_xmlTextWriter.WriteEndElement();	// movie
		}

		public static FractalMovie XmlDeserialize(System.Xml.XmlNode attr)
		{
			int ver = int.Parse(attr.Attributes["Version"].Value);
			// Returns null for any version other than 1 or a count below 1; missing attributes
			// throw.
			if (ver != 1)
			{
				return null;
			}

			int	count = int.Parse(attr.Attributes["Count"].Value);
			if (count < 1)
			{
				return null;
			}

			FractalMovie	fm = new FractalMovie();

			System.Xml.XmlNode	tnFrames = attr.SelectSingleNode("Frames");

			for (int i = 0; i < count; i++)
			{
				FractalFrame	fr = FractalFrame.XmlDeserialize(tnFrames.SelectSingleNode("Frame_"+i.ToString()));
				// Only key frames are saved, so each loaded frame is flagged as one, and there are
				// no in-betweens until Build runs.
				fr.KeyFrame = true;
				fm.Add(fr);
			}

			return fm;
		}

		public bool	AddNonKeyFrames(Rectangle rcBounds)
		{
			bool	fResult = false;

			// bisect any pair of frames which are scaled too much

			for (int i = 0; i < Count-1; i++)
			{
				// When Bisect returns a middle frame, it is inserted and i is stepped back, so the
				// same left frame is tested against the new middle. For A,B this gives A,M,B and
				// then tests A against M.
				FractalFrame	fr = this[i].Bisect(this[i+1], rcBounds);
				if (fr != null)
				{
					fr.KeyFrame = false;
					Insert(i+1, fr);
					fResult = true;
					i--;
				}
			}

			return fResult;
		}

		string	Dump()
		{
			// Produces a frame-count line followed by each frame's own Dump text, one line per
			// frame.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.AppendFormat("{0} Frames.\n", Count);

			for (int i = 0; i < Count; i++)
			{
				sb.AppendFormat("{0}\n", this[i].Dump());
			}

			return sb.ToString();
		}
	}
}
