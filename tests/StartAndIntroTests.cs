/*
 * Tests the program's start and its intro tour: the first page and the type registered for
 * .lf.gif, every page stepped through with Next Page, a page's frame after a resize, and leaving
 * and restarting the intro. One test checks that FractalFrame draws the same to a depth whether or
 * not it drew fully before. Ui.Start, unlike StartEditing, leaves the form in the intro.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace linefrac.Tests
{
	public class StartAndIntroTests
	{
		[Fact]
		public void Start_OpensIntroFirstPage_AndRegistersFileType()
		{
			using ( MainForm f = Ui.Start() )
			{
				Ui.Paint(f);
				Assert.Equal("FractalDemo", Ui.Mode(f));
				Assert.Equal(Intro.ePage.Start, Ui.Get<Intro>(f, "intro").CurrentPage);
				// The default value of the .lf.gif key under the classes root names the registered
				// file type.
				Assert.Equal("linefractalContest", Registry.ClassesRoot.OpenSubKey(".lf.gif").GetValue(""));
			}
		}

		[Fact]
		public void NextPage_StepsThroughEveryPage_AndPastTheLastBackToEditing()
		{
			using ( MainForm f = Ui.Start() )
			{
				List<Intro.ePage> seen = new List<Intro.ePage>();
				// The count limit ends the loop after NoMorePages+1 pages, so a tour that never
				// ends fails rather than hangs.
				while ( Ui.Mode(f) == "FractalDemo" && seen.Count <= (int) Intro.ePage.NoMorePages )
				{
					Ui.Paint(f);
					seen.Add(Ui.Get<Intro>(f, "intro").CurrentPage);
					Ui.Choose(f, "Next Page");
				}
				// The pages seen must be every ePage below NoMorePages, in the order GetValues
				// lists them.
				Assert.Equal(new List<Intro.ePage>((Intro.ePage[]) System.Enum.GetValues(typeof(Intro.ePage))).GetRange(0, (int) Intro.ePage.NoMorePages), seen);
				Assert.Equal("EditFractal", Ui.Mode(f));
			}
		}

		[Fact]
		public void Resize_OnALaterPage_BuildsItsFrameForTheNewSize()
		{
			using ( MainForm f = Ui.Start() )
			{
				Ui.Paint(f);
				// Three Next Page steps reach ShowEndPoint; at 600x400 its point 1 is expected at
				// (500,200).
				for ( int i = 0; i < 3; i++ )
					Ui.Choose(f, "Next Page");
				f.ClientSize = new Size(600, 400);
				Ui.Paint(f);
				Intro intro = Ui.Get<Intro>(f, "intro");
				Assert.Equal(Intro.ePage.ShowEndPoint, intro.CurrentPage);
				Assert.Equal(new Point(500, 200), new Point(intro.CurrentFrame[1].Xi, intro.CurrentFrame[1].Yi));
			}
		}

		/// <summary>The depth animation of the tour draws the lines to each depth; a picture cached by an earlier full drawing must not be copied over them.</summary>
		[Fact]
		public void DrawToDepth_DrawsTheSameWithOrWithoutACachedPicture()
		{
			FractalFrame ff = new FractalFrame();
			// Five points with x from 50 to 450, their y alternating between 200 and 100.
			for ( int i = 0; i < 5; i++ )
				ff.Add(new prFractalPoint(Color.Red, 50 + 100 * i, i % 2 == 0 ? 200 : 100, false));
			Rectangle rc = new Rectangle(0, 0, 500, 300);
			using ( Bitmap uncached = new Bitmap(500, 300) )
			using ( Bitmap cached = new Bitmap(500, 300) )
			{
				using ( Graphics g = Graphics.FromImage(uncached) )
					ff.Clone().DrawFractalToDepth(g, rc, 1);
				using ( Graphics g = Graphics.FromImage(cached) )
				{
					ff.DrawFractal(g, rc);
					g.Clear(Color.Black);
					ff.DrawFractalToDepth(g, rc, 1);
				}
				Assert.Equal(Ui.Drawn(uncached, Color.Black), Ui.Drawn(cached, Color.Black));
			}
		}

		[Fact]
		public void ExitIntro_ThenShowIntro_StartsItAgainFromTheFirstPage()
		{
			using ( MainForm f = Ui.Start() )
			{
				Ui.Key(f, Keys.Space);
				Ui.Choose(f, "Exit Intro");
				Assert.Equal("EditFractal", Ui.Mode(f));
				// After Exit Intro, Next Page is no longer offered.
				Assert.Null(Ui.Item(f, "Next Page"));
				Ui.Choose(f, "Help", "Show Intro");
				Assert.Equal("FractalDemo", Ui.Mode(f));
				Assert.Equal(Intro.ePage.Start, Ui.Get<Intro>(f, "intro").CurrentPage);
			}
		}
	}
}
