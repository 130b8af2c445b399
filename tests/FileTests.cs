/*
 * Tests saving, opening, loading and dropping fractal files by driving MainForm through the Ui
 * helpers. Save draws a five-point fractal, adds it to the movie with Insert, and saves it to a
 * fresh temp path through the File menu. The file dialog is answered by the timer that Ui.Answer
 * sets up before the menu click. Three tests work from that saved file. LoadMovie reaches the
 * form's non-public LoadMovie by reflection and feeds it binary-serialized movies. The last test
 * starts a second process on the saved file and checks its window through a screenshot.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace linefrac.Tests
{
	public class FileTests
	{
		static string NewFileName()
		{
			// Eight hex characters of a new Guid give each call its own file; the name ends in
			// .lf.gif.
			return Path.Combine(Path.GetTempPath(), "frac" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".lf.gif");
		}

		/// <summary>Draws a fractal, adds it to the movie and saves both through File > Save.</summary>
		static string Save(MainForm f)
		{
			string path = NewFileName();
			Ui.Draw(f, 50, 200, 150, 100, 250, 200, 350, 100, 450, 200);
			Ui.Key(f, Keys.Insert);
			// The answer must be set up before Choose, because the Save dialog is modal and Choose
			// returns only after it closes; Unanswered stays empty only if no second dialog came
			// up.
			Ui.Answer(dlg => Ui.FileName(dlg, path));
			Ui.Choose(f, "File", "Save...");
			Assert.Equal("", Ui.Unanswered);
			return path;
		}

		[Fact]
		public void Save_WritesAGifFollowedByTheXml_AndOpenReadsItBack()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				string path = Save(f);
				byte[] bytes = File.ReadAllBytes(path);
				// The file reads as an image because the GIF comes first; the XML after it is
				// checked in the ASCII text of the same bytes.
				using ( Image gif = Image.FromStream(new MemoryStream(bytes)) )
				{
					Assert.Equal(System.Drawing.Imaging.ImageFormat.Gif.Guid, gif.RawFormat.Guid);
					Assert.True(gif.Width <= 200 && gif.Height <= 200);
					// Drawn against black counts pixels that are not black, so more than 100 means
					// the picture holds more than a blank background.
					Assert.True(Ui.Drawn((Bitmap) gif, Color.Black) > 100);
				}
				string text = System.Text.Encoding.ASCII.GetString(bytes);
				Assert.Contains("<LineFrac Version=\"1.0.0.0\" GridSize=\"1\"", text);
				Assert.Contains("<FractalMovie Version=\"1\" Count=\"1\"", text);
				// The title uses the file name up to its first dot, e.g. "frac" plus the eight hex
				// characters, without ".lf.gif".
				Assert.Equal("Line Fractal:" + Path.GetFileName(path).Split('.')[0], f.Text);

				// New comes first, so the counts checked after Open come from the file and not
				// from the fractal still on screen.
				Ui.Choose(f, "File", "New");
				Ui.Answer(dlg => Ui.FileName(dlg, path));
				Ui.Choose(f, "File", "Open...");
				Assert.Equal("", Ui.Unanswered);
				Assert.Equal("EditFractal", Ui.Mode(f));
				Assert.Equal(5, Ui.Fractal(f).Count);
				// Point 3 is the fourth click of Save, (350,100).
				Assert.Equal(new Point(350, 100), new Point(Ui.Fractal(f)[3].Xi, Ui.Fractal(f)[3].Yi));
				Assert.Equal(1, Ui.Movie(f).KeyFrameCount);
			}
		}

		/// <summary>Writes the object as a movie file of LoadMovie (binary serialization).</summary>
		static string WriteMovieFile(object movie)
		{
			string path = NewFileName();
			using ( FileStream fs = File.Create(path) )
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(fs, movie);
			return path;
		}

		static bool LoadMovie(MainForm f, string path)
		{
			// Invoke returns the method's bool boxed; an exception thrown inside LoadMovie comes
			// out wrapped in a TargetInvocationException.
			return (bool) typeof(MainForm).GetMethod("LoadMovie", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(f, new object[] { path });
		}

		[Fact]
		public void LoadMovie_ReadsAMovieFile_AndOnARefusedOneUndoBringsTheMovieBack()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 100, 250, 200);
				Ui.Key(f, Keys.Insert);
				FractalMovie fm = Ui.Movie(f);
				fm[0][1].Rotate(0.5f);
				string path = WriteMovieFile(fm);
				Assert.True(LoadMovie(f, path));
				// NotSame shows that loading put a new movie object in place of the one that was
				// serialized.
				Assert.NotSame(fm, Ui.Movie(f));
				// The coordinates are floats, so they are compared to 3 decimal places.
				Assert.Equal(fm[0][1].X, Ui.Movie(f)[0][1].X, 3);
				Assert.Equal(fm[0][1].Y, Ui.Movie(f)[0][1].Y, 3);

				FractalMovie other = new FractalMovie();
				((System.Collections.IList) other).Add(new System.Version(1, 0));
				// OK answers the message box raised by the refused load; after it the movie is
				// empty until Undo.
				Ui.Answer(dlg => Ui.Press(dlg, "OK"));
				Assert.False(LoadMovie(f, WriteMovieFile(other)));
				Assert.Empty(Ui.Movie(f));
				Ui.Choose(f, "Undo");
				Assert.Equal(1, Ui.Movie(f).KeyFrameCount);
			}
		}

		[Fact]
		public void DroppedFile_IsOpenedAndDrawn()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				string path = Save(f);
				Ui.Choose(f, "File", "New");
				// FileNameW is the Unicode file-drop format and holds a string array of paths.
				DataObject data = new DataObject("FileNameW", new string[] { path });
				// OnDragDrop is protected, so it is invoked on Form by reflection; after a drop
				// the form is expected in DrawFractal, not EditFractal as after Open.
				typeof(Form).GetMethod("OnDragDrop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(f, new object[] { new DragEventArgs(data, 0, 10, 10, DragDropEffects.Copy, DragDropEffects.Copy) });
				Assert.Equal("DrawFractal", Ui.Mode(f));
				Assert.Equal(5, Ui.Fractal(f).Count);
			}
		}

		[Fact]
		public void Start_WithAFileArgument_OpensAndDrawsIt()
		{
			string path;
			using ( MainForm f = Ui.StartEditing() )
				path = Save(f);
			string title = "Line Fractal:" + Path.GetFileName(path).Split('.')[0];
			string shot = Path.ChangeExtension(path, ".png");
			// Runs the program under mono with the assembly path and the saved file, each quoted
			// in case of spaces.
			Process p = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(MainForm).Assembly.Location + "\" \"" + path + "\"") { UseShellExecute = false });
			try
			{
				string window = "";
				// Polls xdotool for a window with the file's title every 200 ms, at most 100 times
				// (about 20 seconds).
				for ( int i = 0; i < 100 && window == ""; i++ )
				{
					System.Threading.Thread.Sleep(200);
					Process search = Process.Start(new ProcessStartInfo("xdotool", "search --name \"" + title + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
					window = search.StandardOutput.ReadToEnd().Trim();
					search.WaitForExit();
				}
				Assert.NotEqual("", window);
				// The 2-second wait lets the window paint before import captures it; only the
				// first window id found is used.
				System.Threading.Thread.Sleep(2000);
				Ui.Run("import", "-window " + window.Split('\n')[0] + " " + shot);
				// Only the top 300 rows of the capture are checked, and they need more than 1000
				// non-black pixels.
				using ( Bitmap bmp = new Bitmap(shot) )
					Assert.True(Ui.Drawn(bmp.Clone(new Rectangle(0, 0, bmp.Width, 300), bmp.PixelFormat), Color.Black) > 1000);
			}
			finally
			{
				// Kill runs in finally, so the second process does not outlive a failed assertion.
				p.Kill();
			}
		}
	}
}
