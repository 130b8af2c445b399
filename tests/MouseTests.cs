/*
 * Tests the mouse in fractal and movie editing by raising mouse events through Ui. Clicks on empty
 * space add points, and clicks on a line insert one. Drags are refused where the fractal would
 * diverge. Shift and Ctrl drags run with the modifier held on the X display. Hovering and clicking
 * pick key frames.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace linefrac.Tests
{
	public class MouseTests
	{
		[Fact]
		public void ClickOnEmptySpace_AddsPointAtTheEnd_AndADivergentOneMakesLinesNoDraw()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 100, 250, 200);
				FractalFrame ff = Ui.Fractal(f);
				Assert.Equal(new Point(250, 200), new Point(ff[2].Xi, ff[2].Yi));
				Assert.DoesNotContain(true, new bool[] { ff[0].Transparent, ff[1].Transparent });

				// A fourth point at (60,220), back near the start, must make at least one line
				// transparent while the frame stays convergent.
				Ui.Draw(f, 60, 220);
				Assert.Equal(4, ff.Count);
				Assert.Equal(new Point(60, 220), new Point(ff[3].Xi, ff[3].Yi));
				Assert.True(ff[0].Transparent || ff[1].Transparent || ff[2].Transparent);
				Assert.True(ff.IsConvergent);
			}
		}

		[Fact]
		public void ClickOnLine_InsertsItsMidpoint_WhichFollowsTheMouse()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 100, 250, 200);
				Ui.Move(f, 100, 150);
				Assert.Equal(0, Ui.Fractal(f).HiliteLineIndex);
				Ui.Down(f, 100, 150);
				Assert.Equal(4, Ui.Fractal(f).Count);
				// The inserted point, now at index 1, follows the mouse while the button is down
				// and stays at (100,130).
				Ui.Move(f, 100, 130);
				Ui.Up(f, 100, 130);
				Assert.Equal(new Point(100, 130), new Point(Ui.Fractal(f)[1].Xi, Ui.Fractal(f)[1].Yi));
			}
		}

		[Fact]
		public void DraggingPoint_WhereTheFractalWouldDiverge_LeavesItInPlace()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 100, 250, 200);
				// The fractal spans 200, from (50,200) to (250,200); a move to y=90 is allowed,
				// but at y=500 the line from (50,200) is about 316 long, so the point stays at 90.
				Ui.Drag(f, 150, 100, 150, 90);
				Assert.Equal(90, Ui.Fractal(f)[1].Yi);
				Ui.Drag(f, 150, 90, 150, 500);
				Assert.Equal(90, Ui.Fractal(f)[1].Yi);
				Assert.Equal("No individual line in the fractal can be as long as the entire fractal.", Ui.Status(f));
			}
		}

		[Fact]
		public void ShiftDrag_OnAPointMovesTheFractal_AndOnTheLastPointStretchesIt()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 100, 250, 200);
				Ui.Holding(f, Keys.Shift, delegate
				{
					// Shift-dragging the middle point by (10,20) moves the whole fractal by that
					// much: point 0 goes to (60,220) and the last point to (260,220).
					Ui.Drag(f, 150, 100, 160, 120);
					Assert.Equal(new Point(60, 220), new Point(Ui.Fractal(f)[0].Xi, Ui.Fractal(f)[0].Yi));
					// Shift-dragging the last point from (260,220) to (460,220) doubles the
					// fractal about point 0, so the middle point's offset (100,-100) becomes
					// (200,-200), i.e. (260,20).
					Ui.Drag(f, 260, 220, 460, 220);
				});
				FractalFrame ff = Ui.Fractal(f);
				Assert.Equal(new Point(60, 220), new Point(ff[0].Xi, ff[0].Yi));
				Assert.Equal(new Point(460, 220), new Point(ff[2].Xi, ff[2].Yi));
				Assert.Equal(new Point(260, 20), new Point(ff[1].Xi, ff[1].Yi));
				// A further 5-pixel stretch scales by 405/400, giving the middle point (262.5,
				// 17.5), which only the float X and Y show.
				Ui.Holding(f, Keys.Shift, delegate { Ui.Drag(f, 460, 220, 465, 220); });
				Assert.Equal(262.5, ff[1].X, 2);
				Assert.Equal(17.5, ff[1].Y, 2);
			}
		}

		[Fact]
		public void CtrlDrag_SelectsExactlyTheLinesInsideTheBand()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 100, 250, 200, 350, 120);
				Ui.Holding(f, Keys.Control, delegate { Ui.Drag(f, 40, 90, 260, 210); });
				FractalFrame ff = Ui.Fractal(f);
				Assert.Equal(new bool[] { true, true, false }, new bool[] { ff[0].Selected, ff[1].Selected, ff[2].Selected });
			}
		}

		[Fact]
		public void MovieEdit_HoverThenClickOnAFrame_MakesItCurrent()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 100, 250, 200);
				Ui.Key(f, Keys.Insert);
				Ui.Key(f, Keys.Insert);
				Ui.Key(f, Keys.F7);
				Assert.Equal("EditMovie", Ui.Mode(f));
				Ui.Paint(f);
				// With two key frames, (60,60) lies on frame 0 and (500,60) on none.
				Ui.Move(f, 60, 60);
				Assert.Equal(0, Ui.Movie(f).HiliteKeyFrame);
				Ui.Down(f, 60, 60);
				Assert.Equal(0, Ui.Movie(f).CurrentKeyFrame);
				Ui.Move(f, 500, 60);
				Assert.Equal(-1, Ui.Movie(f).HiliteKeyFrame);
			}
		}
	}
}
