/*
 * Tests printing by pressing OK in the print dialog and reading back the PDF that appears in the
 * PDF folder under HOME. Print notes the PDF files present before the command. It then polls every
 * 200 ms, up to 150 times (about 30 seconds), for a new one. One second after the new file
 * appears, it renders the file with pdftoppm at 40 dpi into a PNG that it loads as a Bitmap.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace linefrac.Tests
{
	/// <summary>Prints on the printer's stand-in, the cups-pdf printer "PDF" (see README), and reads the page it leaves in ~/PDF.</summary>
	public class PrintTests
	{
		static readonly string Folder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");

		/// <summary>Chooses the menu item, presses OK in the print dialog and turns the new PDF into a picture.</summary>
		static Bitmap Print(MainForm f, params string[] path)
		{
			Directory.CreateDirectory(Folder);
			string[] before = Directory.GetFiles(Folder, "*.pdf");
			Ui.Answer(dlg => Ui.Press(dlg, "OK"));
			Ui.Choose(f, path);
			Assert.Equal("", Ui.Unanswered);
			string pdf = null;
			for ( int i = 0; i < 150 && pdf == null; i++ )
			{
				System.Threading.Thread.Sleep(200);
				pdf = Directory.GetFiles(Folder, "*.pdf").Except(before).FirstOrDefault();
			}
			Assert.NotNull(pdf);
			System.Threading.Thread.Sleep(1000);
			// With -singlefile, pdftoppm adds .png to this base name, hence the extension added on
			// return.
			string png = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(pdf));
			Ui.Run("pdftoppm", "-r 40 -png -singlefile \"" + pdf + "\" \"" + png + "\"");
			return new Bitmap(png + ".png");
		}

		[Fact]
		public void PrintFractal_DrawsTheFractalFittedToThePage()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 100, 250, 200, 350, 100, 450, 200);
				// The page is counted against white, so more than 300 non-white pixels show the
				// printed fractal.
				using ( Bitmap page = Print(f, "File", "Print Fractal...") )
					Assert.True(Ui.Drawn(page, Color.White) > 300);
			}
		}

		[Fact]
		public void PrintAllKeyFrames_DrawsThemAllOnOnePage()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 150, 250, 200);
				Ui.Key(f, System.Windows.Forms.Keys.Insert);
				Ui.Drag(f, 150, 150, 150, 250);
				Ui.Key(f, System.Windows.Forms.Keys.Insert);
				Ui.Key(f, System.Windows.Forms.Keys.F7);
				using ( Bitmap page = Print(f, "File", "Print All Key Frames...") )
				{
					// top is the first and bottom the last row with a pixel whose green is below
					// 128; the two key frames on one page must span more than a third of its
					// height.
					int top = 0, bottom = 0;
					for ( int y = 0; y < page.Height; y++ )
						for ( int x = 0; x < page.Width; x++ )
							if ( page.GetPixel(x, y).G < 128 )
							{
								if ( top == 0 )
									top = y;
								bottom = y;
							}
					Assert.True(bottom - top > page.Height / 3, top + " " + bottom);
				}
			}
		}
	}
}
