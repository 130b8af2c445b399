/*
 * Tests the context menu and keys of MainForm. Checks cover which items each mode and mouse
 * position offer, keys acting only in their mode, and undoing New. Further checks cover the CSV of
 * key bindings, full screen and exit, and the consistency of the menu tables read by reflection.
 * Ui.Item rebuilds the context menu with a right click before each lookup, so each assertion sees
 * the menu for the current mode and hover.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace linefrac.Tests
{
	public class MenuAndKeyTests
	{
		[Fact]
		public void MenuOfEachMode_OffersItsCommands_AndNoItemWhoseConditionFails()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Assert.NotNull(Ui.Item(f, "File", "New"));
				// Nothing is drawn yet, so neither Draw Fractal nor Undo is offered.
				Assert.Null(Ui.Item(f, "Draw Fractal"));
				Assert.Null(Ui.Item(f, "Undo"));

				Ui.Draw(f, 50, 200, 150, 100, 250, 200);
				// (100,150) is the midpoint of the line from (50,200) to (150,100), so line
				// commands appear and point commands do not; over the point at (150,100) it is the
				// other way round.
				Ui.Move(f, 100, 150);
				Assert.NotNull(Ui.Item(f, "Line", "Bisect Line"));
				Assert.Null(Ui.Item(f, "Delete Point"));
				Ui.Move(f, 150, 100);
				Assert.NotNull(Ui.Item(f, "Delete Point"));
				Assert.Null(Ui.Item(f, "Line"));
				Assert.NotNull(Ui.Item(f, "Undo"));

				Ui.Choose(f, "Draw Fractal");
				Assert.Equal("DrawFractal", Ui.Mode(f));
				Assert.NotNull(Ui.Item(f, "Edit Fractal"));
				Assert.Null(Ui.Item(f, "Draw Fractal"));
				Assert.Null(Ui.Item(f, "Delete Point"));

				Ui.Choose(f, "Add Fractal To Movie As Frame 0");
				Ui.Choose(f, "Add Fractal To Movie As Frame 1");
				Ui.Choose(f, "Edit Movie");
				Assert.NotNull(Ui.Item(f, "Build And Play Movie"));
				// No frame is hilited, so no item names frame -1 and Transform is not offered.
				Assert.Null(Ui.Item(f, "Delete Frame -1"));
				Assert.Null(Ui.Item(f, "Transform"));
			}
		}

		[Fact]
		public void New_ClearsFractalAndMovie_AndUndoBringsBothBack()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 100, 250, 200);
				Ui.Key(f, Keys.Insert);
				Ui.Choose(f, "File", "New");
				Assert.Empty(Ui.Fractal(f));
				Assert.Empty(Ui.Movie(f));
				Ui.Choose(f, "Undo");
				// Undo brings back both the fractal, whose point 1 was at x=150, and the key frame
				// that Insert added.
				Assert.Equal(150, Ui.Fractal(f)[1].Xi);
				Assert.Equal(1, Ui.Movie(f).KeyFrameCount);
			}
		}

		[Fact]
		public void Key_RunsTheCommandOfTheCurrentModeOnly()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Draw(f, 50, 200, 150, 100, 250, 200, 350, 150);
				// Draw leaves the mouse at (1,1), away from every point, so this Delete removes
				// nothing.
				Ui.Key(f, Keys.Delete);
				Assert.Equal(4, Ui.Fractal(f).Count);
				Ui.Move(f, 150, 100);
				Ui.Key(f, Keys.Delete);
				Assert.Equal(3, Ui.Fractal(f).Count);
				// Ctrl+Z undoes the delete and gives four points again.
				Ui.Key(f, Keys.Control | Keys.Z);
				Assert.Equal(4, Ui.Fractal(f).Count);
				Ui.Key(f, Keys.Space);
				Assert.Equal("EditFractal", Ui.Mode(f));
				Ui.Key(f, Keys.F5);
				Assert.Equal("DrawFractal", Ui.Mode(f));
				// In DrawFractal, Delete removes nothing, although the mouse still rests on the
				// restored point at (150,100).
				Ui.Key(f, Keys.Delete);
				Assert.Equal(4, Ui.Fractal(f).Count);
				Ui.Key(f, Keys.Escape);
				Assert.Equal("EditFractal", Ui.Mode(f));
			}
		}

		[Fact]
		public void SaveKeyBindings_WritesAHeaderAndOneRowForEachEntry()
		{
			string csv = Path.Combine(Path.GetTempPath(), "keys" + System.Guid.NewGuid().ToString("N") + ".csv");
			using ( MainForm f = Ui.StartEditing() )
			{
				Ui.Answer(dlg => Ui.FileName(dlg, csv));
				Ui.Choose(f, "Help", "Save Key Bindings...");
			}
			string[] rows = File.ReadAllLines(csv);
			// Row 0 is the header, and rows 1 to 68 hold the entries, with a separator in the last
			// row.
			Assert.Equal(69, rows.Length);
			Assert.StartsWith("MenuId,Mode:EditFractal,", rows[0]);
			foreach ( string row in rows )
				Assert.Equal(rows[0].Split(',').Length, row.Split(',').Length);
			Assert.StartsWith("Align_To_Grid,1,0,", rows[1]);
			Assert.EndsWith(",F4,Alt,Alt+F4,Exit", rows[7]);
			Assert.StartsWith("Separator,", rows[68]);
		}

		[Fact]
		public void FullScreen_Toggles_CloseMenuDoesNothing_AndExitCloses()
		{
			// There is no using here, because File > Exit disposes the form and the last assertion
			// checks that.
			MainForm f = Ui.StartEditing();
			Ui.Key(f, Keys.F11);
			Assert.Equal(FormBorderStyle.None, f.FormBorderStyle);
			Assert.True(Ui.Item(f, "Options", "Full Screen").Checked);
			Ui.Choose(f, "Options", "Full Screen");
			Assert.Equal(FormBorderStyle.Sizable, f.FormBorderStyle);
			Assert.True(Ui.Get<Label>(f, "lbStatus").Visible);
			// Close Menu leaves the mode as it was.
			Ui.Choose(f, "Close Menu");
			Assert.Equal("EditFractal", Ui.Mode(f));
			Ui.Choose(f, "File", "Exit");
			Assert.True(f.IsDisposed);
		}

		[Fact]
		public void MenuTables_FillEveryEntry_PutEachInAGroup_AndGiveNoTwoEntriesOfOneModeTheSameKey()
		{
			using ( MainForm f = Ui.StartEditing() )
			{
				Array entries = Ui.Get<Array>(f, "aMenuData");
				for ( int i = 0; i < entries.Length; i++ )
				{
					object a = entries.GetValue(i);
					Assert.NotNull(Ui.Get<string>(a, "text"));
					Assert.NotNull(Ui.Get<string>(a, "shortcut"));
					Assert.DoesNotContain(",", Ui.Get<string>(a, "help"));
					for ( int j = i + 1; j < entries.Length; j++ )
					{
						object b = entries.GetValue(j);
						// An entry whose key is Keys.None never counts as sharing a key; two
						// entries clash only when key and modifiers match and their AppMode flags
						// share a bit.
						bool sameKey = Ui.Get<Keys>(a, "keyCode") != Keys.None && Ui.Get<Keys>(a, "keyCode") == Ui.Get<Keys>(b, "keyCode") && Ui.Get<Keys>(a, "modifiers") == Ui.Get<Keys>(b, "modifiers");
						Assert.False(sameKey && (Ui.Get<AppMode>(a, "appMode") & Ui.Get<AppMode>(b, "appMode")) != 0, i + " and " + j + " share a key");
					}
				}
				HashSet<string> grouped = new HashSet<string>();
				// Collects each emi named in any group's amiog and drops None; the number of
				// distinct names must equal the number of entries.
				foreach ( object g in Ui.Get<Array>(f, "aMenuGroup") )
					foreach ( object iog in Ui.Get<Array>(g, "amiog") )
						grouped.Add(Ui.Get<object>(iog, "emi").ToString());
				grouped.Remove("None");
				Assert.Equal(entries.Length, grouped.Count);
			}
		}
	}
}
