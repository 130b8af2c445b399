/*
 * Runs a paged, self-drawing tutorial for the line fractal editor. A caller moves through the
 * ePage sequence with NextPage and repaints with DrawPage, passing the Graphics and bounds to draw
 * into. NextPage steps the page number, and SetPage runs a setup step for some pages. Each setup
 * builds or edits one shared FractalFrame (ff) and FractalMovie (fm), so it relies on every
 * earlier setup having run in order. DrawPage stores the Graphics and bounds for the text helpers,
 * then dispatches to one draw method per page; several draw methods also change ff's highlight and
 * transparency state. When the bounds change, Resize clears the shared objects and replays
 * NextPage from Start, so the points are placed again for the new size.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace linefrac
{
	public class Intro
	{
		/// <summary>
		/// Pages are shown in declaration order because NextPage moves to ep+1, so inserting a
		/// member shifts every later page. IsLastPage and NextPage test for GeneralDirections and
		/// NoMorePages, so GeneralDirections must stay the last real page with NoMorePages after
		/// it.
		/// </summary>
		public enum ePage
		{
			Start,  // help when you first start this window.
			Intro1,  // a nice fractal so the user can see something cool.
			ShowStartPoint,	// show the first point with just the initial point.
			ShowEndPoint,  // show the second point.
			ShowAllPoints,	// show all the points so you can see the line
			ChangeLineColor,	// show a different line color on one line segment so you can see it is different from other line segments
			DrawDepth1,		// draw the fractal at increasing depths.
			DrawWholeFractal,	// draw the whole fractal and show it's beauty.
			EditFractal1,	// show how high lighting a line works during edit mode - move mouse over a line to see it highlighted.
			EditFractal2,	// show how making a line transparent works.  The line doesn't draw.
			EditFractal2_b, // one more screen shot of EditFractal2
			EditFractal3,	// show how the high lighting of a point works during edit mode - move the mouse over a point to see it highlighted.
			EditFractal4,	// show how to add a point to the end of the fractal and also show checkDivergence working.
			EditMovie1,		// show the first frame added to the movie.
			ModifyFractal,	// move some points and build the movie.
			EditMovie_SecondFrame,
			PlayMovie,  // show the results (or playback) of the movie.
		    GeneralDirections,
			NoMorePages	// bailout
		};

		private SolidBrush bgndBrush;
		private StringFormat sf;
		private StringFormat sfCenterOfRect;
		private StringFormat sfTopOfRect;
		private StringFormat sfBottomOfRect;
		private Font font, smallFont, tinyFont;
		private SolidBrush topicBrush, whiteBrush;
		/// <summary>
		/// Graphics and bounds from the latest DrawPage call; the text helpers and font-height
		/// properties read these, so they only work once DrawPage has run.
		/// </summary>
		private Graphics g;
		private Rectangle rcBounds;
		/// <summary>
		/// Movie created in ShowStartPointSetup and given its two key frames by EditMovie1Setup and
		/// ModifyFractalSetup.
		/// </summary>
		private FractalMovie fm;
		/// <summary>
		/// Working frame that every setup from Intro1 on adds to or edits; Intro1Setup and
		/// ShowStartPointSetup each replace it with a new frame.
		/// </summary>
		private FractalFrame ff;
		private Random rnd;
		private Pen whitePen;
		/// <summary>
		/// Current page; changed only by NextPage, SetPage and Resize.
		/// </summary>
		private ePage ep;

		/// <summary>
		/// ModifyFractal pads the erased area around a frame's points by twice this on each side.
		/// </summary>
		const int PointOutlineWidth = 2;
		const int PointSize = 8;
		const int DemoLineWidth = 3;
		/// <summary>
		/// Written to the hilite properties to clear a highlight.
		/// </summary>
		const int NoIndex = -1;

		/// <summary>
		/// Builds the drawing resources once and starts at the Start page; ff and fm stay null
		/// until a setup creates them.
		/// </summary>
		public Intro(Color bgndColor)
		{
			const int fontSize = 20;
			const int tinyFontSize = 7;
			const int smallFontSize = 10;
			bgndBrush = new SolidBrush(bgndColor);
			sf = new StringFormat();
			sfCenterOfRect = new StringFormat();
			sfCenterOfRect.LineAlignment = StringAlignment.Center;  // vertical centered.
			sfCenterOfRect.Alignment = StringAlignment.Center;      // horizontal centered.
			// The copy keeps the horizontal centering of sfCenterOfRect, so the top and bottom
			// formats both center text horizontally and differ only in vertical placement.
			sfTopOfRect = new StringFormat(sfCenterOfRect);
			sfTopOfRect.LineAlignment = StringAlignment.Near;		// vertical: near->near is top.
			sfBottomOfRect = new StringFormat(sfTopOfRect);
			sfBottomOfRect.LineAlignment = StringAlignment.Far;		// far->far is bottom.
			font = new Font("Arial", fontSize);
			smallFont = new Font("Arial", smallFontSize);
			tinyFont = new Font("Arial", tinyFontSize);
			whiteBrush = new SolidBrush(Color.White);
			whitePen = new Pen(whiteBrush, 1);
			rnd = new Random(DateTime.Now.Millisecond);
			ep = ePage.Start;
			topicBrush = new SolidBrush(Color.Cyan);
		}

		/// <summary>
		/// Setting an equal rectangle does nothing; a different one runs Resize, which rebuilds the
		/// pages reached so far for the new size.
		/// </summary>
		public Rectangle BoundsRectangle
		{
			get { return rcBounds; }
			set {	if (!value.Equals(rcBounds))
						Resize(value);
				}
		}

		public ePage CurrentPage
		{
			get	{	return ep;	}
		}

		/// <summary>
		/// Returns ff.Clone() rather than ff itself; ff is assigned only by Intro1Setup and
		/// ShowStartPointSetup, so this needs a page from Intro1 on to have been reached.
		/// </summary>
		public FractalFrame CurrentFrame
		{
			get	{	return ff.Clone();	}
		}

		/// <summary>
		/// GeneralDirections is the last page with content; NoMorePages is reached only by calling
		/// NextPage on it.
		/// </summary>
		public bool IsLastPage()
		{	return ep==ePage.GeneralDirections;	}

		public bool IsFirstPage()
		{	return ep==ePage.Start;	}

		/// <summary>
		/// Example: from Start (0) this moves to Intro1 (1) and runs Intro1Setup; from
		/// GeneralDirections it sets NoMorePages directly, bypassing SetPage, and returns the new
		/// page.
		/// </summary>
		public Intro.ePage NextPage()
		{
			if (!IsLastPage())
				SetPage(ep+1);
			else
				ep = ePage.NoMorePages;
			return ep;
		}

		/// <summary>
		/// Pages without a case here have no setup and reuse ff and fm as earlier pages left them;
		/// because the setups build on one another, pages must be entered in order from Start.
		/// </summary>
		private void SetPage(ePage epNew)
		{
			ep = epNew;
			switch (ep)
			{
			case ePage.Intro1:
				Intro1Setup();
				break;
			case ePage.ShowStartPoint:
				ShowStartPointSetup();
				break;
			case ePage.ShowEndPoint:
				ShowEndPointSetup();
				break;
			case ePage.ShowAllPoints:
				ShowAllPointsSetup();
				break;
			case ePage.ChangeLineColor:
				ChangeLineColorSetup();
				break;
			case ePage.EditFractal4:
				EditFractal4Setup();
				break;
			case ePage.EditMovie1:
				EditMovie1Setup();
				break;
			case ePage.ModifyFractal:
				ModifyFractalSetup();
				break;
			}
		}

		public void DrawPage(Graphics g, Rectangle rcBounds)
		{
			// These are kept for the helpers, and the Setup methods also read rcBounds. A Setup
			// therefore places points from the bounds of the last DrawPage call or resize.
			this.g = g;
			this.rcBounds = rcBounds;
			// Set through the class name rather than an instance, so the false value applies to
			// every FractalFrame, not just ff.
			FractalFrame.fAbortable = false;
			switch (ep)
			{
			case ePage.Start:
				DrawStart();
				break;
			case ePage.Intro1:
				Intro1();
				break;
			case ePage.ShowStartPoint:
				ShowStartPoint();
				break;
			case ePage.ShowEndPoint:
				ShowEndPoint();
				break;
			case ePage.ShowAllPoints:
				ShowAllPoints();
				break;
			case ePage.ChangeLineColor:
				ChangeLineColor();
				break;
			case ePage.DrawDepth1:
				DrawDepth1();
				break;
			case ePage.DrawWholeFractal:
				DrawWholeFractal();
				break;
			case ePage.EditFractal1:
				EditFractal1();
				break;
			case ePage.EditFractal2:
				EditFractal2();
				break;
			case ePage.EditFractal2_b:
				EditFractal2_b();
				break;
			case ePage.EditFractal3:
				EditFractal3();
				break;
			case ePage.EditFractal4:
				EditFractal4();
				break;
			case ePage.EditMovie1:
				EditMovie1();
				break;
			case ePage.ModifyFractal:
				ModifyFractal();
				break;
			case ePage.EditMovie_SecondFrame:
				EditMovie_SecondFrame();
				break;
			case ePage.PlayMovie:
				PlayMovie();
				break;
		    case ePage.GeneralDirections:
				GeneralDirections();
				break;
		    }
		}

		/// <summary>
		/// Replays the tutorial up to the current page. After clearing fm and ff, it resets to
		/// Start and calls NextPage until ep is back to the saved page, so each setup reruns and
		/// places its points from the new rcBounds. For example, a saved ChangeLineColor reruns
		/// Intro1Setup, ShowStartPointSetup, ShowEndPointSetup, ShowAllPointsSetup and
		/// ChangeLineColorSetup. Changes that draw methods made to ff are not part of this replay.
		/// </summary>
		private void Resize(Rectangle rcNew)
        {
        	ePage epSave = ep;
        	rcBounds = rcNew;
        	if (fm != null)
        		fm.Clear();
        	if (ff != null)
        		ff.Clear();
        	ep = ePage.Start;
        	// Ends for every saved page, including NoMorePages, because NextPage on
        	// GeneralDirections sets NoMorePages.
        	while (ep != epSave)
				NextPage();	// re-do these.
        }

		/// <summary>
		/// Each text helper lays its string out over the whole rcBounds, and the StringFormat alone
		/// decides whether it sits at the top, center or bottom.
		/// </summary>
		private void DrawCenterWhiteText(string s)
		{
			g.DrawString(s, smallFont, whiteBrush, rcBounds, sfCenterOfRect);
		}

		private void DrawTopWhiteText(string s)
        {
        	g.DrawString(s, smallFont, whiteBrush, rcBounds, sfTopOfRect);
		}


		/// <summary>
		/// Height of one line of smallFont, measured from a single "X" in a 40-unit-wide layout; it
		/// reads g, so it is only usable once DrawPage has run.
		/// </summary>
		private int SmallFontHeight
		{	get	{	return (int)g.MeasureString("X", smallFont, 40, sfTopOfRect).Height;	}	}

		private int TopicFontHeight
		{	get	{	return (int)g.MeasureString("X", font, 40, sfTopOfRect).Height;	}	}


		private void DrawBottomWhiteText(string s)
		{
			g.DrawString(s, smallFont, whiteBrush, rcBounds, sfBottomOfRect);
		}

		/// <summary>
		/// Topic titles go at the bottom in the larger cyan font.
		/// </summary>
		private void DrawTopicText(string s)
        {
        	g.DrawString(s, font, topicBrush, rcBounds, sfBottomOfRect);
		}

		/// <summary>
		/// Start has no setup; only text is drawn, with MainForm's product version appended to the
		/// bottom line in the tiny font.
		/// </summary>
		private void DrawStart()
		{
			g.FillRectangle(bgndBrush, rcBounds);
			DrawCenterWhiteText("Welcome to the 'Line Fractal Editor'!  Right click anytime for options.");
			g.DrawString("Copyright(C) 2006-2007 by John Doe - All Rights Reserved - No Claims Expressed or Implied.\nVersion: " + MainForm.g_ProductVersion, tinyFont, whiteBrush, rcBounds, sfBottomOfRect);
		}

		/// <summary>
		/// Builds a five-point example scaled to the bounds, multiplying before dividing to keep
		/// integer precision. With 800×600 bounds the points land at (200,300), (400,180),
		/// (600,400), (480,480) and (560,200), and only the fourth passes true as its last
		/// argument. ShowStartPointSetup replaces this frame.
		/// </summary>
		private void Intro1Setup()
		{
			ff = new FractalFrame();
			ff.Add(new prFractalPoint(Color.Yellow, rcBounds.Width/4, rcBounds.Height/2, false));
			ff.Add(new prFractalPoint(Color.Blue, rcBounds.Width/2, rcBounds.Height*3/10, false));
			ff.Add(new prFractalPoint(Color.Red, rcBounds.Width*3/4, rcBounds.Height*2/3, false));
			ff.Add(new prFractalPoint(Color.White, rcBounds.Width*3/5, rcBounds.Height*4/5, true));
			ff.Add(new prFractalPoint(Color.Purple, rcBounds.Width*7/10, rcBounds.Height/3, false));
		}
		/// <summary>
		/// Draws the full fractal first and the points and lines over it, with the text last so it
		/// stays on top.
		/// </summary>
		private void Intro1()
		{
			g.FillRectangle(bgndBrush, rcBounds);
			ff.DrawFractal(g, rcBounds);
			ff.DrawPoints(g, PointSize);
			ff.DrawLines(g, DemoLineWidth);
			DrawTopWhiteText("A line fractal is a series of lines that are used as the basis for drawing cool designs.\nHere's an example:");
			DrawTopicText("What's a line fractal?");
		}

		/// <summary>
		/// Starts the frame the rest of the tutorial builds on and creates the movie that
		/// EditMovie1Setup fills later; with 800×600 bounds the start point is (200,300).
		/// </summary>
		private void ShowStartPointSetup()
		{
			fm = new FractalMovie();
			ff = new FractalFrame();
			ff.Add(new prFractalPoint(Color.Red, rcBounds.Width/4, rcBounds.Height/2, false));
		}
		private void ShowStartPoint()
		{
			g.FillRectangle(bgndBrush, rcBounds);
			ff.DrawPoints(g, PointSize);
			DrawTopWhiteText("We start with a starting point for the line fractal.");
			DrawTopicText("What's a line fractal?");
		}

		/// <summary>
		/// Appends the end point at the start point's height; with 800×600 bounds it is (666,300),
		/// since 800*5/6 truncates.
		/// </summary>
		private void ShowEndPointSetup()
		{
			ff.Add(new prFractalPoint(Color.Red, rcBounds.Width*5/6, rcBounds.Height/2, false));
		}
		private void ShowEndPoint()
		{
			g.FillRectangle(bgndBrush, rcBounds);
			ff.DrawPoints(g, PointSize);
			DrawTopWhiteText("Next we add an end point.  This establishes the Base Line for the fractal.");
			ff.DrawLines(g, DemoLineWidth);
			DrawTopicText("What's a line fractal?");
		}
		/// <summary>
		/// Inserts between the start (index 0) and end points, each at the next index, so the order
		/// becomes start, the three new points, then end at index 4. With 800×600 bounds the new
		/// points are (266,150), (400,450) and (600,240).
		/// </summary>
		private void ShowAllPointsSetup()
		{
			ff.Insert(1, new prFractalPoint(Color.Red, rcBounds.Width/3, rcBounds.Height/4, false));
			ff.Insert(2, new prFractalPoint(Color.Red, rcBounds.Width/2, rcBounds.Height*3/4, false));
			ff.Insert(3, new prFractalPoint(Color.Red, rcBounds.Width*3/4, rcBounds.Height*2/5, false));
		}

		private void ShowAllPoints()
		{
			g.FillRectangle(bgndBrush, rcBounds);
			ff.DrawPoints(g, PointSize);
			DrawTopWhiteText("Next we add intermediate points that define an alternate path to take from the Base Line.\nNotice that all these lines are shorter than the Base Line.  You will see why this has to be so soon.");
			ff.DrawLines(g, DemoLineWidth);
			DrawTopicText("What's a line fractal?");
		}

        /// <summary>
        /// Recolors indices 1 to 3, the three points inserted by ShowAllPointsSetup, and leaves the
        /// start and end points red.
        /// </summary>
        private void ChangeLineColorSetup()
        {
        	ff[1].Color = Color.Green;
        	ff[2].Color = Color.Cyan;
        	ff[3].Color = Color.Yellow;
        }

        private void ChangeLineColor()
        {
			g.FillRectangle(bgndBrush, rcBounds);
			ff.DrawPoints(g, PointSize);
        	DrawTopWhiteText("To make things more clear, let's change the line colors of several of the lines.");
			ff.DrawLines(g, DemoLineWidth);
			DrawTopicText("What's a line fractal?");
        }

        /// <summary>
        /// Draws depths 0 through 5 over the base picture with a 300 ms pause before each, so one
        /// paint holds the calling thread for about 1.8 seconds and repeats on every repaint.
        /// </summary>
        private void DrawDepth1()
        {
			g.FillRectangle(bgndBrush, rcBounds);
			DrawTopicText("What's a line fractal?");
        	DrawTopWhiteText("When a fractal is drawn, each leg of the alternate path is treated like a Base Line and the alternate path is reapplied to each leg like this.  Notice that the colors of the smaller lines inherit the color of the leg they are a part of.  This helps to make the colors blend in when the fractal is drawn at full depth.");
			ff.DrawPoints(g, PointSize);
			ff.DrawLines(g, DemoLineWidth);
        	for (int i=0; i<6; ++i)
			{
				System.Threading.Thread.Sleep(300);
        		ff.DrawFractalToDepth(g, rcBounds, i);
			}
        }

        /// <summary>
        /// Has no setup and draws ff as ChangeLineColorSetup left it.
        /// </summary>
        private void DrawWholeFractal()
        {
			g.FillRectangle(bgndBrush, rcBounds);
			ff.DrawFractal(g, rcBounds);
            DrawTopWhiteText("And now take a look at the fractal in its full beauty!");
			DrawTopicText("That's a line fractal!");
        }

        /// <summary>
        /// The highlight is set during drawing rather than in a setup, so it stays in ff through
        /// the next pages until EditFractal3 clears it.
        /// </summary>
        private void EditFractal1()
        {
        	const int hiliteIndexDemo = 1;
			ff.HiliteLineIndex = hiliteIndexDemo;
        	g.FillRectangle(bgndBrush, rcBounds);
			ff.DrawPoints(g, PointSize);
            DrawTopWhiteText("If you move the mouse over the center of a fractal line, it becomes thicker.  Here we have the green line hilighted.\n  Left clicking on that line would add a new point to the middle of the line.  Right clicking would bring up other options of what you can do with that line like change its color or make\t it transparent.");
			ff.DrawLines(g, DemoLineWidth);
			DrawTopicText("Editing a line fractal");
        }

        /// <summary>
        /// Marks index 1 transparent in ff itself; EditFractal2_b draws with it still set, and
        /// EditFractal3 turns it back off.
        /// </summary>
        private void EditFractal2()
        {
        	const int hiLineIndex = 1;
        	ff.HiliteLineIndex = hiLineIndex;
        	ff[hiLineIndex].Transparent = true;
        	g.FillRectangle(bgndBrush, rcBounds);
			ff.DrawPoints(g, PointSize);
            DrawTopWhiteText("Here we made the line to not draw.  This allows you to be much more creative with your line fractal.");
			ff.DrawLines(g, DemoLineWidth);
			DrawTopicText("Editing a line fractal");
        }

        /// <summary>
        /// Has no setup and reuses the transparent index 1 and the line highlight left by
        /// EditFractal2.
        /// </summary>
        private void EditFractal2_b()
        {
			ff.DrawFractal(g, rcBounds);
			ff.DrawPoints(g, PointSize);
            DrawTopWhiteText("See how different the fractal looks when we have a no-draw line?");
			ff.DrawLines(g, DemoLineWidth);
			DrawTopicText("Editing a line fractal");
        }

        /// <summary>
        /// Switches from a line highlight to a point highlight on index 1 and undoes EditFractal2's
        /// transparency.
        /// </summary>
        private void EditFractal3()
        {
        	const int hiPointIndex = 1;
        	ff[hiPointIndex].Transparent = false; // Make the line draw again.
			ff.HilitePointIndex = hiPointIndex;
        	ff.HiliteLineIndex = NoIndex;
        	g.FillRectangle(bgndBrush, rcBounds);
			ff.DrawPoints(g, PointSize);
            DrawTopWhiteText("If you move the mouse over a fractal point, it becomes bigger.  Left clicking on that point will let you drag it where you want to.  Right clicking will bring up other options of what you can do with that point like deleting it.  You cannot drag a point to a location where the line fractal becomes divergent.  Click next to learn about divergent fractals.");
			ff.DrawLines(g, DemoLineWidth);
			DrawTopicText("Editing a line fractal");
        }

        /// <summary>
        /// Appends a point at ff.CenterPoint, making it the new last point, and calls
        /// ForceConvergence after the add so it works on the frame with that point. EditMovie1Setup
        /// removes this point again.
        /// </summary>
        private void EditFractal4Setup()
        {
			ff.Add(new prFractalPoint(Color.SkyBlue, ff.CenterPoint.X, ff.CenterPoint.Y, false));
			ff.ForceConvergence();
        }

        /// <summary>
        /// EditFractal3 left a point highlighted, so both highlights are cleared before this page
        /// draws.
        /// </summary>
        private void EditFractal4()
        {
			ff.HilitePointIndex = NoIndex;	// reset these so the redraw works.
			ff.HiliteLineIndex = NoIndex;
        	g.FillRectangle(bgndBrush, rcBounds);
			ff.DrawPoints(g, PointSize);
            DrawTopWhiteText("If you left click somewhere else (besides a line or a point of the fractal), you will add a new point to the end of the fractal where you clicked.\nIf you happen to make the baseline too short, like we did here, the fractal will often become DIVERGENT - which means one or more sublines are longer than the baseline - which means it will NEVER be done drawing.  With a divergent fractal, sublines become larger and larger instead of smaller and smaller - there is no end to it.  When this happens, the program automatically makes the offending sublines no-draw so it can draw the fractal.  You can fix this later by moving the points appropriately and then altering the no-draw state of those lines.");
			ff.DrawLines(g, DemoLineWidth);
			DrawTopicText("Editing a line fractal");
        }

        /// <summary>
        /// Undoes EditFractal4Setup by removing the last point and clearing Transparent on every
        /// point. It then stores a clone as movie frame 0 and marks it a key frame; fm must already
        /// exist from ShowStartPointSetup.
        /// </summary>
        private void EditMovie1Setup()
        {
			ff.Remove(ff.LastIndex);
			foreach (prFractalPoint pt in ff)
				pt.Transparent = false; // reset those transparent lines.
			fm.Add(ff.Clone());
			fm[0].KeyFrame = true;
        }

        private void EditMovie1()
        {
        	g.FillRectangle(bgndBrush, rcBounds);
        	fm.DrawEditView(g, rcBounds, rcBounds);
            DrawCenterWhiteText("A line fractal movie takes line fractals to the next level.  Imagine a line fractal morphing into a different fractal.  That's a line fractal movie!\n\nHere is the frame we added to the movie.  Adding frames to the movie is a right-click option available when you are editing a fractal.  You will see this when you enter \"Edit Movie\" mode.  This mode shows you each frame of the movie.  You can right click on a frame to bring up a menu of things you can do with that frame.");
			DrawTopicText("Editing a fractal movie");
        }

        /// <summary>
        /// Shifts point 2 right by 20 and point 3 up by 20 (y grows downward), then stores the
        /// result as frame 1, the second key frame. With 800×600 bounds, point 2 goes from
        /// (400,450) to (420,450) and point 3 from (600,240) to (600,220).
        /// </summary>
        private void ModifyFractalSetup()
        {
			ff[2].X += 20;
			ff[3].Y -= 20;
			fm.Add(ff.Clone());
			fm[1].KeyFrame = true;
        }

        /// <summary>
        /// Animates the built movie one frame at a time, erasing only the area the previous frame's
        /// points covered instead of the whole page.
        /// </summary>
        private void ModifyFractal()
        {
        	int count = 0;
        	Rectangle rcLast = Rectangle.Empty;

			g.FillRectangle(bgndBrush, rcBounds);
            DrawTopWhiteText("Let's move some points of the fractal around...");
			DrawTopicText("Editing a fractal movie");
        	// The movie is built again on every paint of this page, from the stored rcBounds.
        	fm.Build(BoundsRectangle);
			foreach (FractalFrame frame in fm)
        	{
        		// rcLast is empty on the first pass, so nothing is erased; after that it holds the
        		// previous frame's padded point rectangle.
        		g.FillRectangle(bgndBrush, rcLast);
            	// The top text is redrawn on each pass because the erased rectangle can reach into
            	// it.
            	DrawTopWhiteText("Let's move some points of the fractal around...");
				frame.DrawPoints(g, PointSize);
				frame.DrawLines(g, DemoLineWidth);
        		rcLast = frame.PointsRectangle();
        		// Grows the rectangle by 4 on every side (PointOutlineWidth*2) so the erase
        		// reaches past the points' own rectangle.
        		rcLast.Inflate(PointOutlineWidth*2, PointOutlineWidth*2);
        		++count;
				System.Threading.Thread.Sleep(100);
        	}

        	// Rectangle is a struct, so this copies rcBounds; only a 20-unit strip at the top is
        	// cleared before the final frame is drawn.
        	rcLast = rcBounds;
        	rcLast.Height = 20;
			g.FillRectangle(bgndBrush, rcLast);
        	// Draws the frame at the index IndexFromKeyFrameIndex returns for key frame 1, the
        	// frame added in ModifyFractalSetup.
        	fm[fm.IndexFromKeyFrameIndex(1)].DrawPoints(g, PointSize);
        	fm[fm.IndexFromKeyFrameIndex(1)].DrawLines(g, DemoLineWidth);
            DrawTopWhiteText("Now we have a different fractal to add to our movie.");
			DrawTopicText("Editing a fractal movie");
        }

        private void EditMovie_SecondFrame()
        {
        	// These are set on fm itself before DrawEditView and stay set for later pages.
        	fm.HiliteKeyFrame = 0;
        	fm.CurrentKeyFrame = 1;
			g.FillRectangle(bgndBrush, rcBounds);
        	fm.DrawEditView(g, rcBounds, rcBounds);
            DrawCenterWhiteText("Now we have our second frame added to the movie.\nIf you hover the mouse over a frame, it will have a green rectangle around it showing it is the current frame.  By left-clicking on a frame you can mark it as the selected frame.  Selected frames are drawn inside a red rectangle.\nBeing able to select two frames lets you do editing operations on them like swapping frames.");
			DrawTopicText("Editing a fractal movie");
        }

        /// <summary>
        /// Plays the movie eight times through an off-screen bitmap sized to the bounds. For each
        /// frame, the explanation and topic text are drawn over it in the bitmap, and the whole
        /// bitmap is then copied to g, so the text stays on top. The inner loop runs while
        /// DrawNextFrame returns false, so a true return ends one pass.
        /// </summary>
        private void PlayMovie()
        {
        	// This Bitmap constructor takes its resolution from g.
        	Bitmap bitmap = new Bitmap(rcBounds.Width, rcBounds.Height, g);
        	Graphics gbm = Graphics.FromImage(bitmap);
			for (int i=0; i<8; ++i)
			{
				gbm.FillRectangle(bgndBrush, rcBounds);
	        	while (!fm.DrawNextFrame(gbm, rcBounds))
				{
		            gbm.DrawString("Once we have added all our frames to the movie, we next build the movie.  This can take some time depending on how many frames are needed and how big they are.\nMovies can take a LOT of memory so start out with short and small ones till you get a feel how much your system can handle.\nOnce the movie is built it will play back faster and smoother.  You can alter how fast it plays with the right-click options.  You can also play a movie in 'preview' mode which is quicker to get a feel for what it will look like in a low resolution rendering, or you can playback just the baseline changes.", smallFont, whiteBrush, rcBounds, sfTopOfRect);
					gbm.DrawString("Editing a fractal movie", font, topicBrush, rcBounds, sfBottomOfRect);

					g.DrawImage(bitmap, rcBounds);
				}
			}
			// Both are disposed only after all eight passes finish.
			gbm.Dispose();
			bitmap.Dispose();
        }

        /// <summary>
        /// rc is rcBounds narrowed by a ninth of the width on each side; with a width of 900, the
        /// text column is 700 wide and starts 100 in from each edge. The Tips title sits at the top
        /// and the credits line at the bottom in the tiny font.
        /// </summary>
        private void GeneralDirections()
        {
			g.FillRectangle(bgndBrush, rcBounds);
        	Rectangle rc = rcBounds;
        	rc.Inflate(-rcBounds.Width/9, 0);
            g.DrawString("In general, look at the status bar at the bottom of the window for instructions on what to do.  This will change depending on what mode you are in and upon where the mouse is.\n\nRight clicking at any time will bring up a context menu that will list what actions you can do.  (Try it now!)\n\nKeep movie frames small.  The frames can take up a lot of memory.  If you find your movies or fractals are drawing too slow, try making the window smaller and transform the fractal to just fit the window.  You could also reduce the screen resolution of your desktop so you can still see large fractals but with much fewer points to draw.\n\nIf you see your preview having relatively long sublines, it means your fractal will probably take a long time to draw.\n\nSee http://www.project-site.example/ (or if that doesn't work yet, try http://community.example/project-site) for more information.\n\nEnjoy!", smallFont, whiteBrush, rc, sfCenterOfRect);
			g.DrawString("Programmer: John Doe,  Testers: Alex, Sam & Pat Doe", tinyFont, whiteBrush, rcBounds, sfBottomOfRect);
            g.DrawString("Tips", font, topicBrush, rcBounds, sfTopOfRect);
        }

	}
}
