using System.Collections.Generic;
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
				Assert.Equal("linefractalContest", Registry.ClassesRoot.OpenSubKey(".lf.gif").GetValue(""));
			}
		}

		[Fact]
		public void NextPage_StepsThroughEveryPage_AndPastTheLastBackToEditing()
		{
			using ( MainForm f = Ui.Start() )
			{
				List<Intro.ePage> seen = new List<Intro.ePage>();
				while ( Ui.Mode(f) == "FractalDemo" && seen.Count <= (int) Intro.ePage.NoMorePages )
				{
					Ui.Paint(f);
					seen.Add(Ui.Get<Intro>(f, "intro").CurrentPage);
					Ui.Choose(f, "Next Page");
				}
				Assert.Equal(new List<Intro.ePage>((Intro.ePage[]) System.Enum.GetValues(typeof(Intro.ePage))).GetRange(0, (int) Intro.ePage.NoMorePages), seen);
				Assert.Equal("EditFractal", Ui.Mode(f));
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
				Assert.Null(Ui.Item(f, "Next Page"));
				Ui.Choose(f, "Help", "Show Intro");
				Assert.Equal("FractalDemo", Ui.Mode(f));
				Assert.Equal(Intro.ePage.Start, Ui.Get<Intro>(f, "intro").CurrentPage);
			}
		}
	}
}
