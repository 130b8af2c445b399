using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace linefrac.Tests
{
	/// <summary>Drives MainForm as a user does: its events raised through the protected On... methods, its menu built and clicked, its dialogs answered from a timer.</summary>
	static class Ui
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		/// <summary>Makes the main window as Main makes it and shows it.</summary>
		public static MainForm Start()
		{
			MainForm f = new MainForm();
			f.Show();
			Pump();
			return f;
		}

		/// <summary>Leaves the intro tour for an empty fractal to edit.</summary>
		public static MainForm StartEditing()
		{
			MainForm f = Start();
			Key(f, Keys.Escape);
			return f;
		}

		public static void Pump()
		{
			for ( int i = 0; i < 5; i++ )
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		public static void Paint(MainForm f)
		{
			f.Refresh();
		}

		public static T Get<T>(object o, string name)
		{
			return (T) o.GetType().GetField(name, Any).GetValue(o);
		}

		public static void Set(object o, string name, object value)
		{
			o.GetType().GetField(name, Any).SetValue(o, value);
		}

		public static string Mode(MainForm f)
		{
			return Get<object>(f, "appMode").ToString();
		}

		public static FractalFrame Fractal(MainForm f)
		{
			return Get<FractalFrame>(f, "ffActive");
		}

		public static FractalMovie Movie(MainForm f)
		{
			return Get<FractalMovie>(f, "fm");
		}

		public static string Status(MainForm f)
		{
			return Get<Label>(f, "lbStatus").Text;
		}

		static void Raise(Control c, string method, EventArgs e)
		{
			typeof(Control).GetMethod(method, Any).Invoke(c, new object[] { e });
		}

		public static void Move(MainForm f, int x, int y)
		{
			Raise(f, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
		}

		public static void Down(MainForm f, int x, int y, MouseButtons b = MouseButtons.Left)
		{
			Raise(f, "OnMouseDown", new MouseEventArgs(b, 1, x, y, 0));
		}

		public static void Up(MainForm f, int x, int y, MouseButtons b = MouseButtons.Left)
		{
			Raise(f, "OnMouseUp", new MouseEventArgs(b, 1, x, y, 0));
		}

		/// <summary>Hovers over (x,y), then clicks there.</summary>
		public static void Click(MainForm f, int x, int y)
		{
			Move(f, x, y);
			Down(f, x, y);
			Up(f, x, y);
		}

		/// <summary>Hovers over the start, presses, moves to the end and lets go.</summary>
		public static void Drag(MainForm f, int x0, int y0, int x1, int y1)
		{
			Move(f, x0, y0);
			Down(f, x0, y0);
			Move(f, x1, y1);
			Up(f, x1, y1);
		}

		public static void Key(MainForm f, Keys keyData)
		{
			Raise(f, "OnKeyDown", new KeyEventArgs(keyData));
		}

		/// <summary>Adds the points by clicks on empty space.</summary>
		public static void Draw(MainForm f, params int[] xy)
		{
			for ( int i = 0; i < xy.Length; i += 2 )
				Click(f, xy[i], xy[i + 1]);
			Move(f, 1, 1);
		}

		/// <summary>A right click at (x,y): the mouse down, then the menu built as it pops up.</summary>
		public static Menu.MenuItemCollection Menu(MainForm f, int x = 5, int y = 5)
		{
			Down(f, x, y, MouseButtons.Right);
			Up(f, x, y, MouseButtons.Right);
			typeof(Menu).Assembly.GetType("System.Windows.Forms.ContextMenu").GetMethod("OnPopup", Any).Invoke(f.ContextMenu, new object[] { EventArgs.Empty });
			return f.ContextMenu.MenuItems;
		}

		/// <summary>The menu item at the path of texts (without the key), or null.</summary>
		public static MenuItem Item(MainForm f, params string[] path)
		{
			Menu.MenuItemCollection items = Menu(f);
			MenuItem found = null;
			foreach ( string text in path )
			{
				found = null;
				foreach ( MenuItem mi in items )
					if ( mi.Text.Split('\t')[0] == text )
						found = mi;
				if ( found == null )
					return null;
				items = found.MenuItems;
			}
			return found;
		}

		public static void Choose(MainForm f, params string[] path)
		{
			MenuItem mi = Item(f, path);
			Assert.True(mi != null, "no menu item " + string.Join(" > ", path) + " in mode " + Mode(f));
			mi.PerformClick();
		}

		/// <summary>Texts of the dialogs that came after the answered one, closed unanswered.</summary>
		public static string Unanswered = "";

		/// <summary>Answers the next modal dialog from a timer; a dialog after it is closed and noted in Unanswered.</summary>
		static System.Windows.Forms.Timer answering;

		public static void Answer(Action<Form> act)
		{
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
			int ticks = 0;
			if ( answering != null )
				answering.Stop();
			answering = t;
			Unanswered = "";
			t.Interval = 200;
			t.Tick += delegate
			{
				if ( ++ticks > 300 )
					t.Stop();
				foreach ( Form dlg in new ArrayList(Application.OpenForms) )
					if ( dlg.Modal && act != null )
					{
						Action<Form> a = act;
						act = null;
						a(dlg);
						return;
					}
					else if ( dlg.Modal )
					{
						Unanswered += dlg.Text + ": " + Find<Label>(dlg, l => l.Text.Length > 0).Text;
						dlg.Close();
					}
			};
			t.Start();
		}

		public static T Find<T>(Control c, Func<T, bool> test) where T : Control
		{
			foreach ( Control child in c.Controls )
			{
				T t = child as T;
				if ( t != null && test(t) )
					return t;
				t = Find(child, test);
				if ( t != null )
					return t;
			}
			return null;
		}

		public static void Press(Form dlg, string button)
		{
			Find<Button>(dlg, b => b.Text == button).PerformClick();
		}

		/// <summary>Types the file name into a file dialog and presses its Save or Open button.</summary>
		public static void FileName(Form dlg, string path)
		{
			Find<ComboBox>(dlg, c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
			Find<Button>(dlg, b => b.Text == "Save" || b.Text == "Open").PerformClick();
		}

		public static void Run(string program, string args)
		{
			Process.Start(new ProcessStartInfo(program, args) { UseShellExecute = false }).WaitForExit();
		}

		/// <summary>Holds the modifier key down on the X display (xdotool) while the action runs.</summary>
		public static void Holding(MainForm f, Keys modifier, Action act)
		{
			string key = modifier == Keys.Shift ? "shift" : "ctrl";
			Point p = f.PointToScreen(new Point(f.ClientSize.Width - 5, 5));
			Run("xdotool", "mousemove " + p.X + " " + p.Y);
			f.Activate();
			Pump();
			Run("xdotool", "keydown " + key);
			try
			{
				for ( int i = 0; i < 100 && (Control.ModifierKeys & modifier) == 0; i++ )
					Pump();
				Assert.Equal(modifier, Control.ModifierKeys & modifier);
				act();
			}
			finally
			{
				Run("xdotool", "keyup " + key);
				for ( int i = 0; i < 100 && Control.ModifierKeys != Keys.None; i++ )
					Pump();
			}
		}

		/// <summary>Pixels of the picture that differ from the background color.</summary>
		public static int Drawn(Bitmap bmp, Color background)
		{
			int n = 0;
			for ( int x = 0; x < bmp.Width; x++ )
				for ( int y = 0; y < bmp.Height; y++ )
					if ( Math.Abs(bmp.GetPixel(x, y).R - background.R) + Math.Abs(bmp.GetPixel(x, y).G - background.G) > 60 )
						n++;
			return n;
		}
	}
}
