/*
 * Drives MainForm through the Ui helper with xUnit. Each test draws points, moves the mouse to
 * highlight a point or line, and chooses menu paths or presses keys. It then checks the point
 * coordinates, colours and flags of the fractal, the status text, and whether menu items are
 * present or checked. Dialogs are handled by registering an Ui.Answer callback before the command
 * that opens them.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace linefrac.Tests
{
	public class EditTests
	{
		/// <summary>Sets the slider of the opacity dialog and presses Ok.</summary>
		static void Opacity(Form dlg, int value)
		{
			// The test sets the first TrackBar found in the dialog.
			Ui.Find<TrackBar>(dlg, t => true).Value = value;
			Ui.Press(dlg, "Ok");
		}

		[Fact]
		public void LineCommands_ChangeTheHighlightedLine()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 100, 250, 200);
				FractalFrame ff = Ui.Fractal(f);
				ff[0].Color = Color.Blue;
				Ui.Move(f, 100, 150);
				Ui.Choose(f, "Line", "Select Line");
				Assert.True(ff[0].Selected);
				Ui.Choose(f, "Line", "No-Draw Line");
				Assert.True(ff[0].Transparent);
				Assert.True(Ui.Item(f, "Line", "No-Draw Line").Checked);
				Ui.Answer(dlg => Opacity(dlg, 100));
				Ui.Choose(f, "Line", "Change Line Opacity...");
				Assert.Equal(Color.FromArgb(100, Color.Blue), ff[0].Color);
				Ui.Answer(dlg => Ui.Press(dlg, "OK"));
				Ui.Choose(f, "Line", "Change Line Color...");
				// Pressing OK in the colour dialog also sets defaultColor to the line's colour of
				// blue with alpha 100.
				Assert.Equal(Color.FromArgb(100, Color.Blue).ToArgb(), Ui.Get<Color>(f, "defaultColor").ToArgb());
				Ui.Choose(f, "Transform", "Flip Horizontally About This Line");
				// Mirroring about the highlighted line's centre, x = 100, maps x to 200 - x. So 50
				// becomes 150, 150 becomes 50, and 250 becomes -50.
				Assert.Equal(new int[] { 150, 50, -50 }, new int[] { ff[0].Xi, ff[1].Xi, ff[2].Xi });
				Ui.Move(f, 0, 150);
				Ui.Choose(f, "Line", "Bisect Line");
				Assert.Equal(new Point(0, 150), new Point(ff[2].Xi, ff[2].Yi));
				Assert.Equal(Color.FromArgb(100, Color.Blue).ToArgb(), ff[2].Color.ToArgb());
			}
		}

		[Fact]
		public void NoDraw_IsRefusedWhenTheFractalWouldDiverge()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 100, 250, 200, 60, 220);
				FractalFrame ff = Ui.Fractal(f);
				int i = ff[0].Transparent ? 0 : ff[1].Transparent ? 1 : 2;
				Ui.Move(f, (ff[i].Xi + ff[i + 1].Xi) / 2, (ff[i].Yi + ff[i + 1].Yi) / 2);
				Ui.Choose(f, "Line", "No-Draw Line");
				// The change is refused, so the line keeps its no-draw state and the status
				// explains why.
				Assert.True(ff[i].Transparent);
				Assert.Equal("Changing the transparency would have made the fractal divergent.  Change aborted.", Ui.Status(f));
			}
		}

		[Fact]
		public void PointCommands_FlipAboutThePoint_AndDeleteUnlessItWouldDiverge()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 250, 100, 450, 200);
				Ui.Drag(f, 350, 150, 260, 200);
				FractalFrame ff = Ui.Fractal(f);
				Assert.Equal(4, ff.Count);
				Ui.Move(f, 450, 200);
				// Deleting the last point, at (450,200), is refused and the count stays at four.
				Ui.Choose(f, "Delete Point");
				Assert.Equal(4, ff.Count);
				Assert.Equal("Deleting this point would make the fractal non-converging.", Ui.Status(f));
				Ui.Move(f, 260, 200);
				Ui.Choose(f, "Transform", "Flip Vertically About This Point");
				// Mirroring vertically about (260,200) maps y to 400 - y. Only point 1, at y =
				// 100, moves, and it goes to 300.
				Assert.Equal(new int[] { 200, 300, 200, 200 }, new int[] { ff[0].Yi, ff[1].Yi, ff[2].Yi, ff[3].Yi });
				Ui.Choose(f, "Delete Point");
				Assert.Equal(3, ff.Count);
				Assert.Equal("Point 2 has been removed.", Ui.Status(f));
			}
		}

		[Fact]
		public void SelectionCommands_ChangeTheSelectedLinesOnly()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 100, 250, 200, 350, 100);
				FractalFrame ff = Ui.Fractal(f);
				ff[2].Color = Color.Blue;
				Ui.Move(f, 300, 150);
				Ui.Choose(f, "Line", "Select Line");
				Ui.Choose(f, "Selected Lines", "Invert Selection");
				Assert.Equal(new bool[] { true, true, false }, new bool[] { ff[0].Selected, ff[1].Selected, ff[2].Selected });
				Ui.Answer(dlg => Ui.Press(dlg, "OK"));
				Ui.Choose(f, "Selected Lines", "Change Color...");
				Assert.Equal(Color.Blue.ToArgb(), ff[1].Color.ToArgb());
				Ui.Answer(dlg => Opacity(dlg, 60));
				Ui.Choose(f, "Selected Lines", "Change Opacity...");
				Assert.Equal(new int[] { 60, 60, 255 }, new int[] { ff[0].Color.A, ff[1].Color.A, ff[2].Color.A });
				Ui.Choose(f, "Selected Lines", "No-Draw Lines");
				Assert.Equal(new bool[] { true, true, false }, new bool[] { ff[0].Transparent, ff[1].Transparent, ff[2].Transparent });
				Ui.Choose(f, "Selected Lines", "Clear Selection");
				Assert.False(ff.AreAnyLinesSelected);
				// With no lines selected, LinesSelected fails, so the item is absent rather than
				// disabled.
				Assert.Null(Ui.Item(f, "Selected Lines", "Clear Selection"));
			}
		}

		[Fact]
		public void CenterAndStretchToFit_PlaceTheDrawnFractalInTheWindow()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 20, 60, 60, 30, 100, 60);
				Rectangle rcWindow = f.ClientRectangle;
				Ui.Choose(f, "Transform", "Center Fractal");
				Rectangle rc;
				Ui.Fractal(f).DrawFractal(null, out rc, rcWindow);
				// This checks horizontal centring: left + right - width is the right margin minus
				// the left margin. It must fall within -4 to 20 pixels.
				Assert.InRange(rc.Left + rc.Right - rcWindow.Width, -4, 20);
				Ui.Choose(f, "Transform", "Stretch To Fit Window");
				Ui.Fractal(f).DrawFractal(null, out rc, rcWindow);
				Assert.True(rc.Height > rcWindow.Height * 3 / 4 || rc.Width > rcWindow.Width * 3 / 4, rc.ToString());

				Ui.Choose(f, "File", "New");
				// The first line is only 20 pixels long, while the rest of the figure is far
				// wider. The check that follows requires the stretch to fit the whole figure, not
				// the first line alone.
				Ui.Draw(f, 100, 300, 120, 300, 300, 200, 500, 300);
				Ui.Choose(f, "Transform", "Stretch To Fit Window");
				Assert.True(Ui.Fractal(f).BaselineLength > rcWindow.Width / 2, "a short first line must not shrink it");
			}
		}

		[Fact]
		public void ZoomAboutTheLastMouseDown_AndPan()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 100, 250, 200);
				FractalFrame ff = Ui.Fractal(f);
				// A right-button press sets the zoom centre without adding a point.
				Ui.Down(f, 150, 200, MouseButtons.Right);
				Ui.Key(f, Keys.Shift | Keys.PageUp);
				// Doubling about (150,200) maps (50,200) to (-50,200) and (150,100) to (150,0).
				// Shift+PgDn then halves these back.
				Assert.Equal(new Point(-50, 200), new Point(ff[0].Xi, ff[0].Yi));
				Assert.Equal(new Point(150, 0), new Point(ff[1].Xi, ff[1].Yi));
				Ui.Key(f, Keys.Shift | Keys.PageDown);
				Assert.Equal(new Point(50, 200), new Point(ff[0].Xi, ff[0].Yi));
				Ui.Choose(f, "Transform", "Pan", "Pan Left 10%");
				// Pan Left moves the points right by a tenth of the form width. Shift+Up moves
				// them down by half the form height.
				Assert.Equal(50 + f.Width / 10, ff[0].Xi);
				Ui.Key(f, Keys.Shift | Keys.Up);
				Assert.Equal(200 + f.Height / 2, ff[0].Yi);
			}
		}

		[Fact]
		public void GridSize_SnapsNewPoints_AndAlignToGridMovesAllPoints()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 53, 201, 148, 96);
				// With a grid size of 1 the align item is absent.
				Assert.Null(Ui.Item(f, "Transform", "Align Points To Grid"));
				Ui.Answer(delegate(Form dlg) { Ui.Find<HScrollBar>(dlg, s => true).Value = 10; Ui.Press(dlg, "Ok"); });
				Ui.Choose(f, "Options", "Set Grid Size (1)...");
				Assert.NotNull(Ui.Item(f, "Options", "Set Grid Size (10)..."));
				Ui.Draw(f, 257, 204);
				FractalFrame ff = Ui.Fractal(f);
				Assert.Equal(new Point(250, 200), new Point(ff[2].Xi, ff[2].Yi));
				Ui.Choose(f, "Transform", "Align Points To Grid");
				// Aligning rounds each point to the nearest grid point: 53 goes to 50, 201 to 200,
				// 148 to 150 and 96 to 100. A new click, by contrast, rounds down.
				Assert.Equal(new int[] { 50, 200, 150, 100 }, new int[] { ff[0].Xi, ff[0].Yi, ff[1].Xi, ff[1].Yi });
			}
		}

		[Fact]
		public void DrawFractal_Completes_AndALeftClickAbortsIt()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 100, 250, 200, 350, 100, 450, 200);
				Ui.Choose(f, "Draw Fractal");
				Ui.Paint(f);
				Assert.Equal("Drawing completed.", Ui.Status(f));
				Ui.Choose(f, "Options", "Detail", "Fine");
				Point p = f.PointToScreen(new Point(300, 250));
				// A real left click is sent through the external xdotool program while the fine
				// drawing runs, which aborts the drawing and returns the form to EditFractal.
				Ui.Run("xdotool", "mousemove " + p.X + " " + p.Y + " click 1");
				Ui.Paint(f);
				Assert.Equal("Drawing Aborted", Ui.Status(f));
				Assert.Equal("EditFractal", Ui.Mode(f));
				Assert.True(Ui.Item(f, "Options", "Detail", "Fine").Checked);
				Ui.Choose(f, "Options", "Detail", "Medium");
				// Choosing Medium sets FractalFrame.MinimumLineLength.
				Assert.Equal(FractalFrame.RenderingFineness.Medium, FractalFrame.MinimumLineLength);
			}
		}

		[Fact]
		public void PreviewWhileEditing_AndBackgroundColor()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 100, 250, 200);
				// Preview While Editing starts out checked, and choosing it once clears
				// showFractalWhileEditing.
				Assert.True(Ui.Item(f, "Options", "Preview While Editing").Checked);
				Ui.Choose(f, "Options", "Preview While Editing");
				Assert.False(Ui.Get<bool>(f, "showFractalWhileEditing"));
				Ui.Answer(delegate(Form dlg)
				{
					((ColorDialog) Ui.Get<object>(dlg, "owner")).Color = Color.Navy;
					Ui.Press(dlg, "OK");
				});
				Ui.Choose(f, "Options", "Change Background Color...");
				Assert.Equal(Color.Navy.ToArgb(), Ui.Fractal(f).BackgroundColor.ToArgb());
				// The chosen colour is applied to both the fractal's background and the form's
				// BackColor.
				Assert.Equal(Color.Navy.ToArgb(), f.BackColor.ToArgb());
			}
		}
	}
}
