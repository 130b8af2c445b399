/*
 * Tests the movie editing commands on two key frames built by StartWithTwoKeyFrames, whose frames
 * differ only in the middle point's y, 150 then 130. MiddleY maps a key frame number to its index
 * in the movie and reads point 1's y there. The tests select, swap, view, edit, overwrite and
 * delete key frames, center and stretch the movie, and build, play and preview it.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace linefrac.Tests
{
	public class MovieTests
	{
		/// <summary>Adds two key frames that differ in their middle point, and shows the movie.</summary>
		static MainForm StartWithTwoKeyFrames()
		{
			MainForm f = Ui.StartEditing();
			Ui.Draw(f, 50, 200, 150, 150, 250, 200);
			Ui.Choose(f, "Add Fractal To Movie As Frame 0");
			Ui.Drag(f, 150, 150, 150, 130);
			Ui.Choose(f, "Add Fractal To Movie As Frame 1");
			Ui.Choose(f, "Edit Movie");
			Ui.Paint(f);
			return f;
		}

		static int MiddleY(FractalMovie fm, int iKeyFrame)
		{
			return fm[fm.IndexFromKeyFrameIndex(iKeyFrame)][1].Yi;
		}

		[Fact]
		public void KeyFrameCommands_SelectSwapViewEditWriteAndDelete()
		{
			using ( MainForm f = StartWithTwoKeyFrames() )
			{
				FractalMovie fm = Ui.Movie(f);
				// (60,60) is over frame 0 and (180,60) over frame 1, and the menu texts name the
				// frame under the mouse.
				Ui.Move(f, 60, 60);
				Ui.Choose(f, "Select Frame 0");
				Assert.Equal(0, fm.CurrentKeyFrame);
				Ui.Move(f, 180, 60);
				Ui.Choose(f, "Swap Frame 1 With Frame 0");
				// After the swap, key frame 0 holds the 130 and key frame 1 the 150.
				Assert.Equal(new int[] { 130, 150 }, new int[] { MiddleY(fm, 0), MiddleY(fm, 1) });
				Ui.Choose(f, "View Frame 1");
				Assert.Equal("DrawFractal", Ui.Mode(f));
				Assert.Equal(150, Ui.Fractal(f)[1].Yi);
				Ui.Choose(f, "Edit Movie");
				Ui.Move(f, 60, 60);
				Ui.Choose(f, "Edit Frame 0");
				Assert.Equal("EditFractal", Ui.Mode(f));
				Assert.Equal(130, Ui.Fractal(f)[1].Yi);
				Ui.Drag(f, 150, 130, 150, 140);
				// The drag to 140 is written into key frame 0.
				Ui.Choose(f, "Write Fractal Over Movie Frame 0");
				Assert.Equal(140, MiddleY(fm, 0));
				Ui.Choose(f, "Edit Movie");
				Ui.Move(f, 180, 60);
				Ui.Choose(f, "Delete Frame 1");
				Assert.Equal(1, fm.KeyFrameCount);
				Ui.Move(f, 60, 60);
				Ui.Choose(f, "Delete Frame 0");
				Ui.Paint(f);
				// fInPaint left true would mean the paint of the empty movie did not finish.
				Assert.False(Ui.Get<bool>(f, "fInPaint"), "the paint of the empty movie failed");
			}
		}

		[Fact]
		public void MovieAsAWhole_CenterStretchAndDrawKeyFrames()
		{
			using ( MainForm f = StartWithTwoKeyFrames() )
			{
				FractalMovie fm = Ui.Movie(f);
				Ui.Choose(f, "Center Movie");
				// Centered means the first and last x add up to the client width within 6 pixels,
				// e.g. 100 and 500 in a 600-wide window.
				Assert.InRange(fm[0][0].Xi + fm[0][2].Xi - f.ClientRectangle.Width, -6, 6);
				Ui.Choose(f, "Stretch Movie To Fit Window");
				Assert.True(fm[0][2].Xi - fm[0][0].Xi > f.ClientRectangle.Width / 2);
				Ui.Choose(f, "Draw All Key Frames");
				Assert.Equal("DrawAllKeyFrames", Ui.Mode(f));
				Ui.Paint(f);
				Assert.True(Ui.Drawn(Ui.Get<Bitmap>(f, "allKeyFramesBitmap"), Color.Black) > 1000);
			}
		}

		[Fact]
		public void Build_MakesTheFramesBetween_ThenPlays_AndAClickLeavesToMovieEdit()
		{
			using ( MainForm f = StartWithTwoKeyFrames() )
			{
				Ui.Choose(f, "Build And Play Movie");
				// Paints are repeated, at most 200 times, while the mode is still BuildMovie.
				for ( int i = 0; i < 200 && Ui.Mode(f) == "BuildMovie"; i++ )
					Ui.Paint(f);
				Assert.Equal("PlayMovie", Ui.Mode(f));
				// More than two frames means frames were made between the two key frames.
				Assert.True(Ui.Movie(f).Count > 2);
				// The minus key sets the delay to 60, and Play Faster halves it to 30.
				Ui.Key(f, Keys.OemMinus);
				Assert.Equal(60, Ui.Get<int>(f, "m_moviePlayFrameDelay"));
				Ui.Choose(f, "Play Faster");
				Assert.Equal(30, Ui.Get<int>(f, "m_moviePlayFrameDelay"));
				Ui.Paint(f);
				Ui.Click(f, 300, 300);
				Assert.Equal("EditMovie", Ui.Mode(f));

				// Shift+F9 previews with base lines only, and a click leaves the preview for
				// EditMovie too.
				Ui.Key(f, Keys.Shift | Keys.F9);
				Assert.Equal(AppMode.PreviewMovie, Ui.Get<AppMode>(f, "appMode"));
				Assert.True(Ui.Get<bool>(f, "m_fBaseLineOnly"));
				Ui.Paint(f);
				Ui.Click(f, 300, 300);
				Assert.Equal("EditMovie", Ui.Mode(f));

				Ui.Choose(f, "Edit Fractal");
				Ui.Choose(f, "Add Fractal To Movie As Frame 2");
				// The added key frame, number 2, becomes the current one.
				Assert.Equal(2, Ui.Movie(f).CurrentKeyFrame);
			}
		}
	}
}
