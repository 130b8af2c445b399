using System;

namespace linefrac
{
	/// <summary>
	/// Summary description for AppMode.
	/// </summary>
	[FlagsAttribute]
	internal enum AppMode
	{
		/// <summary>
		/// Values are bit flags so several modes can be combined; each named mode uses a distinct
		/// bit.
		/// </summary>
		None = 0x00000000,
		// clear .. could mean New Project or Opaque Background
		EditFractal = 0x00000001,
		// draw the whole picture, no point marks
		DrawFractal = 0x00000002,
		// edit movie timing parameters
		EditMovie = 0x00000004,
		// being constructed; draws everything, but no image caching;
		// no message press
		BuildMovie = 0x00000008,
		// special mode for demo'ing
		FractalDemo = 0x00000010,
		// play back mode;
		PlayMovie = 0x00000020,
		// diagnostic draw all key frame colors;
		DrawAllKeyFrames = 0x00000040,
		// disable updating in MainForm_Paint
		NoDraw = 0x00000080,
		// special preview mode
		PreviewMovie = 0x00000100,
		/// <summary>
		/// Last equals the highest single flag and must move when a new flag is added.
		/// </summary>
		Last = 0x00000100,
		/// <summary>
		/// All sets every bit except the sign bit, covering any future flag.
		/// </summary>
		All = 0x7fffffff,
	}
}
