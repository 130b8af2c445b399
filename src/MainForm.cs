/*
 * Main window of a line-fractal editor and movie player. The form keeps one editable FractalFrame
 * (ffActive) and a FractalMovie of key frames (fm). An appMode value decides how Paint draws,
 * which mouse actions apply and which commands are offered. Commands are data rows in aMenuData
 * and aMenuGroup, filled by InitializeMenus: the right-click popup walks the group tree from Root,
 * and key presses scan the same rows, so one entry's mode mask and condition flags govern both.
 * Many edit commands first copy the frame, and sometimes the movie, into a one-level undo slot.
 * Files are GIF images with the XML state written after the image bytes.
 */
namespace linefrac
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;
	using Microsoft.Win32;

	/// <summary>
	/// Main window of the line fractal editor.
	/// 
	/// Mouse:
	///   Left Button:
	///      clicked on point:          select a point for moving
	///      clicked on line:           user adds a new point between the 2 endpts of the line
	///   Right Button:                 shows a menu of the commands available in the current mode
	/// </summary>
	internal partial class MainForm : System.Windows.Forms.Form
	{
		#region Data Members
		/// <summary>The build number of this product.</summary>
		public static Version g_ProductVersion = new Version();
			
		#region Control Data Members ===================
		/// <summary>Disables reentry to OnPaint() -- this, not double buffering solves artifacts w/ Pine & Shadow</summary>
		static private bool fInPaint = false;
		/// <summary>
		/// Status bar along the bottom edge; SetStatus writes it, and while it is visible
		/// VisibleRectangle subtracts its height from the drawing area.
		/// </summary>
		private System.Windows.Forms.Label lbStatus;
		private System.Windows.Forms.Label lbMode;
		private System.Windows.Forms.Label lbModeText;
		#endregion
			
		#region Frame & Movie Data ===================
		protected FractalFrame ffActive;	//contains a fractal loaded from .lf file or designed by user
		/// <summary>
		/// Holds a single level only: every edit overwrites it, and Fractal_Undo_Click sets it back
		/// to null after restoring, so a second undo does nothing until another edit.
		/// </summary>
		protected FractalFrame ffUndo;		//saved state
		protected Color defaultColor;		//line color, defaults to red

		/// <summary>
		/// MainForm_MouseUp acts on this state and then resets it to Normal; the MouseStateNormal
		/// menu condition also reads it.
		/// </summary>
		protected MouseMoveState mouseMoveState;

		/// <summary>
		/// During a drag-select on mouse up, this is reused to hold the selection rectangle's
		/// corner after conversion from screen to client coordinates.
		/// </summary>
		protected Point m_pDragStart;
		protected Point m_pDragNow;
		/// <summary>
		/// Index into ffActive of the point being dragged, or -1 when none; MoveDragPoint and
		/// MoveFractal index the frame with it, so it must be valid whenever a drag state is
		/// active.
		/// </summary>
		protected int iDragPoint;

		/// <summary>
		/// Time of the last SetStatus call; CheckStatus clears the status text once three seconds
		/// have passed since then.
		/// </summary>
		protected DateTime dtStatusLastSet;

		/// <summary>
		/// Used as a bit mask against each menu entry's appMode, so each AppMode value must be a
		/// distinct bit for the menu and key filters to work.
		/// </summary>
		protected AppMode appMode;
		/// <summary>
		/// Center point for the zoom commands, which scale the fractal about it.
		/// </summary>
		protected prPoint m_LastMouseDownPosition;
		#endregion

			
		#region Menu Data ===================
		/// <summary>
		/// Each flag is one requirement tested by AreAllConditionsTrue, and an entry is offered
		/// only if every flag set in its mask holds. Flags that have no test there, such as
		/// Not_LineHilighted or OneMovieFrame, add no requirement. Last shares its value with
		/// IsNotDrawingFractal.
		/// </summary>
		[Flags]
		private enum eCondition
		{
			None                       = 0x00000000,
			LineHilighted              = 0x00000001,
			Not_LineHilighted          = 0x00000002,
			LinesSelected              = 0x00000004,
			Not_LinesSelected          = 0x00000008,
			MoreThanOneMovieFrame      = 0x00000010,
			OneMovieFrame              = 0x00000020,
			GridSizeIsNot1             = 0x00000040,
			PointHilighted             = 0x00000080,
			AnyLinesUnselected         = 0x00000100,
			MoreThan1Point             = 0x00000200,
			AnyPointsExist             = 0x00000400,
			NoLinesSelected            = 0x00000800,
			HasCurrentKeyFrame         = 0x00001000,
			HilitedKeyFrameIsNotCurrent= 0x00002000,
			MoreThan1Frame             = 0x00004000,
			HasHilitedKeyFrame         = 0x00008000,
			MoviePlaySpeedIsNotSlowest = 0x00010000,
			MoviePlaySpeedIsNotFastest = 0x00020000,
			MouseStateNormal           = 0x00040000,
			NotAllLinesSelected        = 0x00080000,
			CanUndoFractal             = 0x00100000,
			IsNotDrawingFractal        = 0x00200000,
			Last                       = 0x00200000
		}
		/// <summary>
		/// Indexes aMenuGroup. Count sizes that array, and None marks an sMenuItemOrGroup that
		/// holds a menu item rather than a subgroup.
		/// </summary>
		private enum eMenuGroup
		{
			Details=0,
			Fractal_Transform=1,
			Options=2,
			Line_Edit=3,
			Selected_Lines_Edit=4,
			File=5,
			Root=6,
			Help=7,
			Pan=8,
			Count=9,
			None=10
		}
		/// <summary>
		/// Indexes aMenuData. The key-binding export names each row by casting the array index back
		/// to this enum, so the table order and the enum values must agree. Count sizes the table.
		/// </summary>
		private enum eMenuItem
		{
			Align_To_Grid=0,
			Center_Fractal=1,
			Close_Menu=2,
			Detail_Coarse=3,
			Detail_Fine=4,
			Detail_Medium=5,
			Exit_Program=6,
			Flip_Horz_Line=7,
			Flip_Horz_Point=8,
			Flip_Vert_Line=9,
			Flip_Vert_Point=10,
			FullScreen=11,
			New_Fractal=12,
			Open_Fractal=13,
			Print_Fractal=14,
			Save_Fractal=15,
			Set_Grid_Size=16,
			Show_Intro=17,
			StretchToFit_Fractal=18,
			Add_Fractal_To_Movie_Frame=19,
			Bisect_Line=20,
			Change_Background_Color=21,
			Change_Line_Color=22,
			Change_Line_Draw_State=23,
			Change_Line_Opacity=24,
			Change_Selection_Color=25,
			Change_Selection_Draw_State=26,
			Change_Selection_Opacity=27,
			Clear_Selection=28,
			Delete_Frame=29,
			Delete_Point=30,
			Draw_Fractal=31,
			Edit_Fractal=32,
			Edit_Frame=33,
			Exit_Demo=34,
			Movie_Build=35,
			Movie_Center=36,
			Movie_Draw_Key_Frames=37,
			Movie_Edit=38,
			Movie_Play_Faster=39,
			Movie_Play_Slower=40,
			Movie_Print_Key_Frames=41,
			Next_Demo_Page=42,
			Preview_While_Editing_Fractal=43,
			Toggle_All_Selection=44,
			Select_Movie_Frame=45,
			ShowMovie_Baseline=46,
			ShowMovie_Preview=47,
			Swap_Movie_Frames=48,
			Toggle_Line_Selection=49,
			Transform_Movie_BestFit=50,
			View_Frame=51,
			Write_Fractal_Over_Movie_Frame=52,
			Zoom_In_10_Percent=53,
			Zoom_In_50_Percent=54,
			Zoom_Out_10_Percent=55,
			Zoom_Out_50_Percent=56,
			Pan_Left_50_Percent=57,
			Pan_Left_10_Percent=58,
			Pan_Right_50_Percent=59,
			Pan_Right_10_Percent=60,
			Pan_Up_50_Percent=61,
			Pan_Up_10_Percent=62,
			Pan_Down_50_Percent=63,
			Pan_Down_10_Percent=64,
			Undo_Fractal=65,
			Help_KeyBindings=66,
			Separator=67,
			Count=68,
			None=69
		}
		/// <summary>
		/// One command: the modes it applies in, its menu text (which may hold format placeholders
		/// that GetMIText fills), the shortcut label shown after a tab, the key and modifiers
		/// DoMenuItemOnKey matches, its conditions, its handler and its help text.
		/// </summary>
		private struct sMenuEntry
		{
			public AppMode appMode;
			public string text;
			public string shortcut;
			public System.Windows.Forms.Keys modifiers;
			public System.Windows.Forms.Keys keyCode;
			public eCondition conditions;
			public EventHandler handler;
			public String help;
			public sMenuEntry(AppMode _mode, string _text, string _shortcut, System.Windows.Forms.Keys _modifiers, System.Windows.Forms.Keys _keyCode, eCondition _conditions, EventHandler _handler, String _help)
			{
				appMode = _mode;
				text = _text;
				shortcut = _shortcut;
				keyCode = _keyCode;
				modifiers = _modifiers;
				conditions = _conditions;
				handler = _handler;
				help = _help;
			}
		};
		/// <summary>
		/// One slot per eMenuItem. An unfilled slot keeps default values with a null handler, which
		/// DoMenuItemOnKey skips.
		/// </summary>
		private sMenuEntry[] aMenuData = new sMenuEntry[(int) eMenuItem.Count];

		/// <summary>
		/// Holds either a menu item or a subgroup: each constructor sets the unused field to None,
		/// and AddMG checks emg first to tell which one it holds.
		/// </summary>
		private struct sMenuItemOrGroup
		{
			public eMenuItem emi;
			public eMenuGroup emg;
			public sMenuItemOrGroup(eMenuItem _emi)	{ emi = _emi; emg = eMenuGroup.None;}
			public sMenuItemOrGroup(eMenuGroup _emg){ emi = eMenuItem.None; emg = _emg;}
		};
		/// <summary>
		/// A submenu: its mode mask and conditions gate the whole group, and an empty text makes
		/// AddMG splice its children straight into the parent list.
		/// </summary>
		private struct sMenuGroup
		{
			public AppMode appMode;
			public eCondition conditions;
			public string text;
			public sMenuItemOrGroup[] amiog;
			public sMenuGroup(AppMode _appMode, eCondition _conditions, string _text, sMenuItemOrGroup[] _amiog)
			{
				appMode = _appMode;
				conditions = _conditions;
				text = _text;
				amiog = _amiog;
			}
		};
		/// <summary>
		/// One slot per eMenuGroup; AddMG starts from the Root slot and recurses through the
		/// children listed in each group.
		/// </summary>
		private sMenuGroup[] aMenuGroup = new sMenuGroup[(int) eMenuGroup.Count];

		#endregion

		#region Demo, Frame, Movie, Clipboard, File, Print Data ===================
		/// <summary>
		/// Rebuilt from scratch on every popup, so its items always reflect the state at the moment
		/// of the right click.
		/// </summary>
		private ContextMenu contextMenu;

		/// <summary>
		/// Key frames plus the generated in-between frames; Build and AddNonKeyFrames fill in the
		/// in-between frames, and DropNonKeyFrames discards them after a key frame changes.
		/// </summary>
		protected FractalMovie fm;		//contains a fractal movie loaded from .lm file or built by user
		protected FractalMovie fmUndo;

		/// <summary>
		/// When true, the EditFractal paint draws the rendered fractal under the edit handles.
		/// </summary>
		protected bool showFractalWhileEditing;
		
		protected Intro intro;
		
		/// <summary>
		/// Cache of all key frames drawn on top of one another. It is set to null whenever its
		/// content or size would be stale (mode entry, resize, fineness change, movie fit), and the
		/// next paint redraws it.
		/// </summary>
		protected Bitmap allKeyFramesBitmap;

		/// <summary>
		/// A value of 1 means no snapping; above 1, dragged coordinates are rounded down to a
		/// multiple of it.
		/// </summary>
		protected int gridSize;
		protected bool fFullScreen;
		/// <summary>
		/// Window size saved when full screen is turned on and put back when it is turned off.
		/// </summary>
		protected Size restoredSize;

		/// <summary>
		/// Set after each successful load or save; UpdateTitle reads its name.
		/// </summary>
		protected System.IO.FileInfo fiCurrent;
		#endregion

		#region Movie Play/Edit/Draw Data ===================
		/// <summary>
		/// Milliseconds that each play or preview paint sleeps before asking for the next frame. It
		/// starts at 30, and the speed commands halve or double it.
		/// </summary>
		protected int m_moviePlayFrameDelay;
		/// <summary>
		/// Chosen by the two preview commands; passed to DrawNextPreviewFrame to draw base lines
		/// only.
		/// </summary>
		protected bool m_fBaseLineOnly;
		#endregion

		#endregion
			
		#region Constructor & Destructor
		/// <summary>The main entry point for the application.</summary>
		[STAThread]
		static void Main()
		{
			// Runs the message loop on this form; STAThread is needed by the Windows Forms dialogs
			// and by drag and drop.
			Application.Run(new MainForm());
		}

		/// <summary>
		/// Builds the controls and the menu tables, sets the defaults, registers the file type, and
		/// then either opens a fractal named on the command line or starts the demo.
		/// </summary>
		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The command tables must be filled before any key press or popup can read them.
			InitializeMenus();

			fFullScreen = false;
			ffActive = new FractalFrame();
			// Starts the frame with the form's designer background (black), so SetMode's BackColor
			// switch keeps the same color at first.
			ffActive.BackgroundColor = this.BackColor;
			fm = new FractalMovie();
			defaultColor = Color.Red;
			mouseMoveState = MouseMoveState.Normal;
			iDragPoint = -1;
			m_LastMouseDownPosition = new prPoint(0, 0);

			gridSize = 1;
			m_moviePlayFrameDelay = 30;

			// Rewrites the file association on every start, so the open command always points at
			// the running executable.
			RegisterFileTypes();

			String[] astrArgs = Environment.GetCommandLineArgs();
	
			// The length test keeps the Substring of the last 7 characters in range. For example
			// "tree.lf.gif" yields ".lf.gif", and ToLower lets ".LF.GIF" match as well.
			if ( astrArgs.Length > 1 && astrArgs[1].Length >= 7 )
			{
				String extension = astrArgs[1].Substring(astrArgs[1].Length-7,7).ToLower();
				if ( extension == ".lf.gif" )
				{
					if ( LoadFractal(astrArgs[1]) )
					{
						// A fractal opened from the command line goes straight to display mode,
						// and the return skips the demo.
						SetMode(AppMode.DrawFractal);
						return;
					}
				}
			}

			// If no file specified then, go straight to the demo
			Activate();	// Forces Window to front -- even w/ Alt-Tab, CRL does not
			Focus();
			// Demo_Click runs DemoClose and then DemoPrep, so the form passes through EditFractal
			// before it ends up in FractalDemo.
			Demo_Click(null,null);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes only the designer component container; other bitmaps and objects are left
			// to the garbage collector.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
			
		#region Windows General Form Code
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Designer layout: the three labels sit along the bottom, status (448) + "Mode:" (40) +
		/// mode text (120) = 608 pixels, matching the client width. The label anchors keep them on
		/// the bottom edge when the window resizes. The event wiring below routes every paint,
		/// mouse, key, drag and resize event to the handlers in this class.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.lbStatus = new System.Windows.Forms.Label();
			this.lbMode = new System.Windows.Forms.Label();
			this.lbModeText = new System.Windows.Forms.Label();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.SuspendLayout();
			// 
			// lbStatus
			// 
			this.lbStatus.Anchor = (System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.lbStatus.BackColor = System.Drawing.SystemColors.Control;
			this.lbStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbStatus.Location = new System.Drawing.Point(0, 349);
			this.lbStatus.Name = "lbStatus";
			this.lbStatus.Size = new System.Drawing.Size(448, 17);
			this.lbStatus.TabIndex = 2;
			this.lbStatus.Text = "Status";
			this.lbStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lbMode
			// 
			this.lbMode.Anchor = (System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.lbMode.BackColor = System.Drawing.SystemColors.Control;
			this.lbMode.Location = new System.Drawing.Point(448, 349);
			this.lbMode.Name = "lbMode";
			this.lbMode.Size = new System.Drawing.Size(40, 17);
			this.lbMode.TabIndex = 3;
			this.lbMode.Text = "Mode:";
			this.lbMode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbModeText
			// 
			this.lbModeText.Anchor = (System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.lbModeText.BackColor = System.Drawing.SystemColors.Control;
			this.lbModeText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbModeText.Location = new System.Drawing.Point(488, 349);
			this.lbModeText.Name = "lbModeText";
			this.lbModeText.Size = new System.Drawing.Size(120, 17);
			this.lbModeText.TabIndex = 4;
			this.lbModeText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// contextMenu
			// 
			this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
			// 
			// MainForm
			// 
			this.AllowDrop = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(608, 366);
			this.ContextMenu = this.contextMenu;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lbModeText,
																		  this.lbMode,
																		  this.lbStatus});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(200, 200);
			this.Name = "MainForm";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseDown);
			this.SizeChanged += new System.EventHandler(this.MainForm_SizeChanged);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MainForm_KeyPress);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseUp);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyUp);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainForm_DragDrop);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainForm_Paint);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseMove);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.MainForm_DragEnter);
			this.ResumeLayout(false);

		}
			
		/// <summary>
		/// UpdateTitle() - Updates the Title of this form.
		/// </summary>
		private void UpdateTitle()
		{
			// Shows the file name up to its first dot, e.g. "tree.lf.gif" gives "Line
			// Fractal:tree". Its callers set fiCurrent only for names ending in .lf.gif, so a dot
			// is present.
			this.Text = "Line Fractal:" + fiCurrent.Name.Substring(0, fiCurrent.Name.IndexOf("."));
		}

		/// <summary>The visible area of the control.</summary>
		private System.Drawing.Rectangle VisibleRectangle
		{
			get
			{
				// For example, a 608x366 client area with the 17-pixel status label visible gives
				// a 608x349 drawing area. When the demo or full screen hides the label, the whole
				// client area is used.
				Rectangle rc = ClientRectangle;
				if ( lbStatus.Visible )
					rc.Height -= lbStatus.Height;
				return rc;
			}
		}

		/// <summary>Prevents the normal onPaintBackground call from happening so that mode apps can paint full screen.</summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// In these modes each paint draws over the whole area itself, so skipping the erase
			// keeps the previous animation frame from being blanked between paints.
			switch ( appMode )
			{
				case AppMode.BuildMovie:
				case AppMode.FractalDemo:
				case AppMode.PlayMovie:
					return;
			}
			base.OnPaintBackground (e);
		}

		#endregion

		#region Windows Form Paint, Demo & KeyPress Processing
		/// <summary>MainForm_Paint() - Processes the Form's Paint Event .</summary>
		private void MainForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// The flag is static and stays set until the end of this method, so a paint that
			// arrives while another is still drawing is dropped rather than nested.
			if ( fInPaint )
				return;	// NOTE:  The fInPaint flag is a workaround.  It'd be better to change the way we clear the display b4 this happens.

			fInPaint = true;

			switch ( appMode )
			{
				case AppMode.EditFractal:
					// An empty frame shows only a centered hint; the font, brush and format are
					// disposed right after use.
					if ( ffActive.Count == 0 )
					{
						StringFormat strFmt = new StringFormat();
						strFmt.LineAlignment = StringAlignment.Center;
						strFmt.Alignment = StringAlignment.Center;
						Font fntHint = new Font("Arial",12);
						SolidBrush brushHint = new SolidBrush(Color.Turquoise);
						e.Graphics.DrawString("Left click somewhere to start building a line fractal.", fntHint, brushHint, VisibleRectangle, strFmt);
						fntHint.Dispose();
						brushHint.Dispose();
						strFmt.Dispose();
					}
					else
					{
						// The preview is drawn first so that the points and lines drawn next stay
						// on top of it.
						if ( showFractalWhileEditing )
							ffActive.DrawPreviewFractal(e.Graphics, e.ClipRectangle);
						ffActive.DrawPoints(e.Graphics);
						ffActive.DrawLines(e.Graphics);
					}
					break;

				case AppMode.DrawFractal:
					// DrawFractal checks the static abort flag while it draws; after it returns,
					// fAbortDrawing tells whether a click cut the drawing short, and an abort
					// returns to edit mode.
					SetStatus("Drawing fractal.  Left click to abort drawing.");
					FractalFrame.fAbortable = true;
					ffActive.DrawFractal(e.Graphics, VisibleRectangle);
					if ( FractalFrame.fAbortDrawing )
					{
						SetMode(AppMode.EditFractal);
						SetStatus("Drawing Aborted");
					}
					else
					{
						SetStatus("Drawing completed.");
					}
					break;

				case AppMode.FractalDemo:
					// The intro lays itself out in the visible rectangle but paints across the
					// whole client area.
					intro.BoundsRectangle = VisibleRectangle;
					intro.DrawPage(e.Graphics, ClientRectangle);
					break;

				case AppMode.EditMovie:
					// Builds the movie after drawing the edit view, so the counts in the status
					// text include the generated frames.
					fm.DrawEditView(e.Graphics, VisibleRectangle, e.ClipRectangle);
					fm.Build(ClientRectangle);
					SetStatus("This movie has "+fm.KeyFrameCount.ToString()+" key frames and "+fm.Count.ToString()+" frames total.");
					break;

				case AppMode.BuildMovie:
					if ( ClientRectangle.Equals(Rectangle.Empty) )
					{
						SetMode(AppMode.EditMovie);
						SetStatus("You cannot build a movie with the application minimized.");
					}
					else
					{
						try
						{
							// Each paint builds if needed and draws one more frame. A false return
							// means frames remain, and a true return switches to PlayMovie. The
							// Invalidate at the end of this case queues the next paint, which
							// drives the loop.
							fm.Build(ClientRectangle);	//prebuild movie BEFORE drawing any frames
							FractalFrame.fAbortable = true;
							if ( !fm.DrawNextFrame(e.Graphics, VisibleRectangle) )
							{
								SetStatus("Building frame "+fm.BuildFrame.ToString()+" of "+fm.Count.ToString()+" Left click to abort building.");
							}
							else
							{
								SetMode(AppMode.PlayMovie);
								SetStatus("");
							}
						}
						catch (OutOfMemoryException)
						{
							// A build that runs out of memory falls back to EditMovie rather than
							// leaving a part-built movie playing.
							MessageBox.Show(this,"Insufficient memory to fully build this movie.", "Build Movie Error", MessageBoxButtons.OK);
							SetMode(AppMode.EditMovie);
						}
					}
					Invalidate();
					break;

				case AppMode.PlayMovie:
					// Each paint shows one frame; a click that sets the abort flag ends playback
					// and returns to EditMovie.
					fm.DrawNextFrame(e.Graphics, VisibleRectangle);
					if ( FractalFrame.fAbortDrawing )
						SetMode(AppMode.EditMovie);
					SetStatus("Playing frame "+fm.BuildFrame.ToString()+".  Left click anywhere to leave Play Movie mode.");

					// Give the rest of the system/app a chance to process down here to avoid repeated paints.
					// Using Update() instead of Thread.Sleep() caused some painting glitches.
					Thread.Sleep(m_moviePlayFrameDelay);
					Invalidate();
					// The labels are repainted by hand because the invalidate-and-sleep loop keeps
					// the form busy with paints.
					lbMode.Update();
					lbModeText.Update();
					break;

				case AppMode.PreviewMovie:
					// Adds in-between frames step by step while the preview is already running,
					// rather than building the whole movie first.
					fm.AddNonKeyFrames(ClientRectangle);	//ensure remaining keyframes are prebuilt AFTER drawing a few frames
					fm.DrawNextPreviewFrame(e.Graphics, VisibleRectangle, m_fBaseLineOnly);
					if ( FractalFrame.fAbortDrawing )
						SetMode(AppMode.EditMovie);
					SetStatus("Previewing frame "+fm.BuildFrame.ToString()+".  Left click anywhere to leave Preview Movie mode.");

					// Give the rest of the system/app a chance to process down here to avoid repeated paints.
					// Using Update() instead of Thread.Sleep() caused some painting glitches.
					Thread.Sleep(m_moviePlayFrameDelay);
					Invalidate();
					lbMode.Update();
					lbModeText.Update();
					break;

				case AppMode.DrawAllKeyFrames:
					// The composite is drawn only once; later paints of this mode just copy the
					// cached bitmap.
					if ( allKeyFramesBitmap == null )
					{
						//Draw ALL KeyFrames and save results in a bitmap
						SetStatus("Drawing all key frames.");
						// The bitmap matches the current visible area and uses the active frame's
						// pixel format, which is why a resize must drop it.
						allKeyFramesBitmap = new Bitmap(VisibleRectangle.Width, VisibleRectangle.Height, ffActive.BitmapFormat);
						Graphics g = Graphics.FromImage(allKeyFramesBitmap);
						for ( int iKeyFrameIndex = 0; iKeyFrameIndex < fm.KeyFrameCount; iKeyFrameIndex++ )
						{
							// Key frame indexes are mapped to indexes in the full frame list;
							// every key frame is drawn onto the same bitmap, overlapping the
							// others.
							fm[fm.IndexFromKeyFrameIndex(iKeyFrameIndex)].DrawFractalDirect(g, VisibleRectangle);
						}
						g.Dispose();
					}
					e.Graphics.DrawImage(allKeyFramesBitmap, Rectangle.FromLTRB(0,0,allKeyFramesBitmap.Width,allKeyFramesBitmap.Height), 0,0, allKeyFramesBitmap.Width,allKeyFramesBitmap.Height, GraphicsUnit.Pixel);
					break;
			}

			// Cleared only here, at the end of the paint.
			fInPaint = false;
		}

		/// <summary>DemoPrep() - Prepare to show the demo.</summary>
		private void DemoPrep()
		{
			// Hiding the labels makes VisibleRectangle cover the full client area for the demo
			// pages.
			intro = new Intro(Color.Black);
			lbMode.Visible = false;
			lbStatus.Visible = false;
			lbModeText.Visible = false;
			SetMode(AppMode.FractalDemo);
		}

		/// <summary>DemoClose() - Close the demo.</summary>
		private void DemoClose()
		{
			// Drops the intro, shows the labels again, turns on the editing preview and returns to
			// an empty edit view.
			intro = null;
			lbMode.Visible = true;
			lbStatus.Visible = true;
			lbModeText.Visible = true;
			showFractalWhileEditing=true;
			SetMode(AppMode.EditFractal);
		}
		#endregion

		#region Mouse Processing
		/// <summary>MainForm_MouseUp() - Processes the Mouse Up Event.</summary>
		private void MainForm_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Mouse-up matters only in EditFractal; in other modes a drag state is left as it is.
			switch ( appMode )
			{
				case AppMode.EditFractal:
					switch ( mouseMoveState )
					{
						case MouseMoveState.DragingPoint:
							// Commits the final drop position with the same snapping and
							// convergence check used during the drag.
							MoveDragPoint(e.X, e.Y);
							break;
						case MouseMoveState.DragingFractal:
							MoveFractal(e.X, e.Y);
							break;
						case MouseMoveState.TransformFractal:
							TransformFractal(e.X, e.Y);
							break;
						case MouseMoveState.DragSelection:
							Rectangle rectAgain;
							rectAgain = DragSelectionRectangle;
							// Drawing the same reversible frame a second time erases the dashed
							// outline left from the drag.
							ControlPaint.DrawReversibleFrame(rectAgain, BackColor, FrameStyle.Dashed);
							m_pDragStart = rectAgain.Location;
							Interop.ScreenToClient(Handle, ref m_pDragStart);
							// The rectangle is in screen coordinates. Its corner is converted to
							// client coordinates and the rectangle is moved by the difference,
							// keeping its size. For example, a screen corner of (500,300) with the
							// client origin at screen (400,250) becomes (100,50).
							rectAgain.Offset(m_pDragStart.X - rectAgain.Left, m_pDragStart.Y - rectAgain.Top);
							ffActive.SelectLinesInRectangle(rectAgain);
							Invalidate();
							break;
					}
					// Every mouse-up in edit mode ends the drag and clears the dragged point
					// index.
					mouseMoveState = MouseMoveState.Normal;
					iDragPoint = -1;
					break;
			}
		}
		#endregion
			
		#region Mouse Movement Processing
		/// <summary>EditFractal_NormalMouseMove() - Provide some feedback to the user based on the position of the mouse.</summary>
		private void EditFractal_NormalMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			// Hit-tests the mouse against lines and points. A line wins if it is strictly nearer
			// than any point and within 20 pixels; otherwise a point wins if it is within 10
			// pixels. For example, a line at 8 and a point at 12 highlight the line, while a line
			// at 25 and a point at 6 highlight the point. Only the old and new highlight
			// rectangles are invalidated.
			float fLineDistance, fPointDistance;
			int iNewIndex;

			iNewIndex = ffActive.IndexOfNearestLine(e.X, e.Y, out fLineDistance);
			int iNewPointIndex = ffActive.IndexOfNearestPoint(e.X, e.Y, out fPointDistance);

			if ( fLineDistance < fPointDistance && fLineDistance < 20 )
			{
				iNewPointIndex = -1;
				SetStatus("Left click here to bisect this line with a new point.  Right click for more options.");
			}
			else
			{
				if ( fPointDistance <= fLineDistance && fPointDistance < 10 )
				{
					iNewIndex = -1;
					// The last point of a frame with more than one point gets a different hint,
					// because a shift-drag of it stretches or rotates the fractal about point 0.
					if ( (iNewPointIndex == ffActive.Count-1) && (ffActive.Count > 1) )
					{
						SetStatus("Hold down the shift key to stretch or rotate the entire fractal.  Right click for more options.");
					}
					else
					{
						SetStatus("Hold down the shift key to move the entire fractal.  Right click for more options.");
					}
				}
				else
				{
					iNewIndex = -1;
					iNewPointIndex = -1;
					SetStatus("Click to add a point to the fractal.  Ctrl-Click to drag-select lines.  Right click for more options.");
				}
			}

			// Invalidates the old highlight before switching and the new one after it, so both
			// areas repaint without redrawing the whole window.
			if ( iNewIndex != ffActive.HiliteLineIndex )
			{
				if ( ffActive.HiliteLineIndex != -1 )
				{
					Invalidate(ffActive.EditLineRectangle(ffActive.HiliteLineIndex));
				}
				ffActive.HiliteLineIndex = iNewIndex;
				if ( ffActive.HiliteLineIndex != -1 )
				{
					Invalidate(ffActive.EditLineRectangle(ffActive.HiliteLineIndex));
				}
			}

			if ( iNewPointIndex != ffActive.HilitePointIndex )
			{
				if ( ffActive.HilitePointIndex != -1 )
				{
					Invalidate(ffActive.PointRectangle(ffActive.HilitePointIndex));
				}
				ffActive.HilitePointIndex = iNewPointIndex;
				if ( ffActive.HilitePointIndex != -1 )
				{
					Invalidate(ffActive.PointRectangle(ffActive.HilitePointIndex));
				}
			}
		}
		#endregion
			
		#region Processing for Various Commands
		/// <summary>MoveDragPoint() - Moves the dragging point.</summary>
		private void MoveDragPoint(int xNew, int yNew)
		{
			// Keeps the old float coordinates so the move can be undone if it breaks convergence.
			float xOld = ffActive[iDragPoint].X;
			float yOld = ffActive[iDragPoint].Y;
			if ( gridSize > 1 )
			{
				// Rounds toward zero to a multiple of the grid, e.g. grid 10 and x 137 give 130.
				// The C# remainder keeps the sign, so -7 gives 0.
				xNew -= (xNew % gridSize);
				yNew -= (yNew % gridSize);
			}
			ffActive[iDragPoint].Xi = xNew;
			ffActive[iDragPoint].Yi = yNew;
			// If the move makes the frame non-convergent, the point goes back to its saved
			// position and no repaint is requested.
			if ( !ffActive.IsConvergent )
			{
				SetStatus("No individual line in the fractal can be as long as the entire fractal.");
				ffActive[iDragPoint].X = xOld;
				ffActive[iDragPoint].Y = yOld;
				return;
			}
			Invalidate();
		}

		/// <summary>MoveFractal() - Moves the entire fractal.</summary>
		private void MoveFractal(int xNew, int yNew)
		{
			if ( gridSize > 1 )
			{
				xNew -= (xNew % gridSize);
				yNew -= (yNew % gridSize);
			}
			// Offsets every point by the gap between the snapped mouse and the dragged point, so
			// the dragged point ends up under the cursor.
			ffActive.Offset(xNew-ffActive[iDragPoint].X, yNew-ffActive[iDragPoint].Y);
			Invalidate();
		}

		/// <summary>TransformFractal() - Transform the fractal.</summary>
		private void TransformFractal(int xNew, int yNew)
		{
			// Point 0 stays as the anchor, and the frame is transformed so that its far end
			// follows the mouse.
			ffActive.Transform((prPoint) ffActive[0], new prPoint(xNew, yNew));
			Invalidate();
		}
		#endregion

		#region Miscellaneous File & Print Handlers, etc.
		/// <summary>
		/// Maps the .lf.gif extension in the classes root to a class whose open command runs this
		/// executable with the file (%L) as its argument; the constructor reads that argument.
		/// </summary>
		private void RegisterFileTypes()
		{
			RegistryKey rkcr = Registry.ClassesRoot.CreateSubKey(".lf.gif");
			rkcr.SetValue("", "linefractalContest");
			rkcr.Close();

			rkcr = Registry.ClassesRoot.CreateSubKey("linefractalContest");
			RegistryKey rkshell = rkcr.CreateSubKey("shell");

			RegistryKey rkopen = rkshell.CreateSubKey("open");
			RegistryKey rkcommand = rkopen.CreateSubKey("command");
			rkcommand.SetValue("", "\""+Environment.GetCommandLineArgs()[0]+"\" \"%L\"");
			rkcommand.Close();
			rkopen.Close();
			rkshell.Close();
			rkcr.Close();
		}

		/// <summary>Fractal_Load_Click() - Processes the Fractal Load Click Event.</summary>
		private void Fractal_Load_Click(object sender, System.EventArgs e)
		{
			// Shows the open dialog rooted in the user's fractal folder.
			OpenFileDialog dlg = new OpenFileDialog();

			dlg.AddExtension = true;
			dlg.CheckPathExists = true;
			dlg.DefaultExt = ".lfc.gif";
			dlg.DereferenceLinks = true;
			dlg.Filter = "Line Fractal Files|*.lf.gif";
			dlg.Title = "Open line fractal";
			dlg.ValidateNames = true;
			dlg.InitialDirectory = Environment.ExpandEnvironmentVariables("%userprofile%\\My Documents\\My Fractals");
			// File.Exists is false for a folder, so CreateDirectory runs on every call; it does
			// nothing when the folder already exists.
			if ( !System.IO.File.Exists(dlg.InitialDirectory) )
				System.IO.Directory.CreateDirectory(dlg.InitialDirectory);

			if ( dlg.ShowDialog() == DialogResult.OK )
			{
				// Any load error is reported inside LoadFractal; either way the form then goes to
				// edit mode.
				LoadFractal(dlg.FileName);
				Invalidate();
				SetMode(AppMode.EditFractal);
			}
		}

		/// <summary>Fractal_Save_Click() -	Processes the Fractal Save Click Event.</summary>
		private void Fractal_Save_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();

			dlg.AddExtension = true;
			dlg.CheckPathExists = true;
			dlg.DefaultExt = ".lfc.gif";
			dlg.DereferenceLinks = true;
			dlg.Filter = "Line Fractal Files|*.lf.gif";
			dlg.OverwritePrompt = true;
			dlg.Title = "Save line fractal";
			dlg.ValidateNames = true;
			dlg.InitialDirectory = Environment.ExpandEnvironmentVariables("%userprofile%\\My Documents\\My Fractals");
			if ( !System.IO.File.Exists(dlg.InitialDirectory) )
				System.IO.Directory.CreateDirectory(dlg.InitialDirectory);

			if ( dlg.ShowDialog() == DialogResult.OK )
			{
				// The status line shows only the file name; the stream is created, replacing any
				// existing file.
				SetFileStatus(dlg.FileName, "Saving fractal");
				System.IO.FileStream fs = new System.IO.FileStream(dlg.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
				
				String extension = dlg.FileName.Substring(dlg.FileName.Length-7,7).ToLower();

				System.Drawing.Imaging.ImageCodecInfo[] aEncoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
				// Only .lf.gif produces content; any other extension leaves the created file
				// empty.
				switch ( extension )
				{
					case ".lf.gif":
						// Renders a clone fitted into 196x196 and then drawn in that area grown by
						// 2 pixels on each side, so the on-screen frame is left unchanged.
						FractalFrame ffTemp = ffActive.Clone();
						Rectangle rc = Rectangle.FromLTRB(0, 0, 196, 196);
						ffTemp.XformToFit(rc);
						rc = Rectangle.Inflate(rc, 2, 2);
						ffTemp.DrawFractal(null, rc);   // Need to pass null for reserved graphical context

						// Picks the GIF encoder by its description and writes the image first, so
						// the file opens as a picture.
						foreach(System.Drawing.Imaging.ImageCodecInfo aEncoder in aEncoders)
							if ( aEncoder.FormatDescription == "GIF" )
							{ ffTemp.BitmapWhenDrawn.Save(fs, aEncoder, null); break; } // output as GIF

						// Drops the clone's rendered bitmap once the image has been written.
						ffTemp.BitmapWhenDrawn = null;
						// The XML state follows the GIF bytes in the same stream; LoadFractal
						// later finds it by searching for the XML declaration.
						SaveStateAsXml(fs);
						fiCurrent = new System.IO.FileInfo(dlg.FileName);
						UpdateTitle();
						break;
				}
				fs.Close();
			}
		}

		/// <summary>SaveKeyBindings_Click() - Allows the user to save all of the keyboard and menu bindings to a .csv file for use in a spreadsheet to view, manage, edit etc.</summary>
		private void SaveKeyBindings_Click(object sender, System.EventArgs e)
		{
			// Exports the command table as CSV, one row per eMenuItem, with a 0/1 column for each
			// mode bit and each condition bit.
			SaveFileDialog dlg = new SaveFileDialog();

			dlg.AddExtension = true;
			dlg.CheckPathExists = true;
			dlg.DefaultExt = ".csv";
			dlg.DereferenceLinks = true;
			dlg.Filter = "Line Fractal Keyboard Bindings|*.csv";
			dlg.OverwritePrompt = true;
			dlg.Title = "Save Keyboard Bindings";
			dlg.ValidateNames = true;
			dlg.InitialDirectory = Environment.ExpandEnvironmentVariables("%userprofile%\\My Documents");
			if ( !System.IO.File.Exists(dlg.InitialDirectory) )
				System.IO.Directory.CreateDirectory(dlg.InitialDirectory);

			if ( dlg.ShowDialog() == DialogResult.OK )
			{
				System.IO.FileStream fs = new System.IO.FileStream(dlg.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
				System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
				String s;
				int i;
				uint ui;
				AppMode am;
				eCondition eConditions;
				sMenuEntry sme;
		
				//First create a header row
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.Append("MenuId,");
				// One column per bit from 0x01 to 0x80, eight in all; a bit with no AppMode name
				// is printed as its number.
				for ( ui = 0x00000001; ui < 0x00000100; ui <<= 1 ) //7 AppMode values
				{
					am = (AppMode) ui;
					sb.Append("Mode:"+am.ToString()+",");
				}
				// Walks the condition bits from 0x01 while they stay below Last, so the columns
				// end at CanUndoFractal.
				for ( ui = 0x00000001; ui < (uint) eCondition.Last; ui <<= 1 )
				{
					eConditions = (eCondition) ui;
					sb.Append("Cond:"+eConditions.ToString()+",");
				}
				sb.Append("Help,KeyCode,modifiers,shortcut,text");
				sw.WriteLine(sb.ToString());
		
				//Now write one row for each entry
				i = 0;
				foreach ( sMenuEntry entry in aMenuData )
				{
					sme = entry;
					sb = new System.Text.StringBuilder();
					// The array position is cast back to eMenuItem to name the row, which relies
					// on the table being indexed by that enum.
					sb.Append(((eMenuItem)i).ToString());
					sb.Append(",");
					for ( ui = 0x00000001; ui < 0x00000100; ui <<= 1 ) //7 AppMode values
					{
						// A column is 1 only when the entry's mask contains that exact bit.
						if ( (ui & (uint)sme.appMode) == ui )
							sb.Append("1,");
						else
							sb.Append("0,");
					}
					for ( ui = 0x00000001; ui < (uint) eCondition.Last; ui <<= 1 )
					{
						if ( (ui & (uint)sme.conditions) == ui )
							sb.Append("1,");
						else
							sb.Append("0,");
					}
					sb.Append(sme.help);
					sb.Append(",");
					sb.Append(sme.keyCode.ToString());
					sb.Append(",");
					// A multi-flag value such as "Shift, Control" becomes "Shift| Control", so the
					// comma does not split it into two columns.
					s = (sme.modifiers).ToString();
					s = s.Replace(",", "|");
					sb.Append(s);
					sb.Append(",");
					sb.Append(sme.shortcut);
					sb.Append(",");
					sb.Append(sme.text);
					sw.WriteLine(sb.ToString());
					i++;
				}
				sw.Close();
				fs.Close();
			}
		}

		/// <summary>LoadStateFromXml() - Load the state of our application from an XML String.</summary>
		private void LoadStateFromXml(System.IO.FileStream fs)
		{
			// Reads the XML appended to a fractal file and replaces the grid size, preview flag,
			// default color, frame and movie.
			try
			{
				//Create the FractalXmlReader to parse a file (or stream of shorts as XML) into an object tree
				FractalXmlReader xr = new FractalXmlReader(fs);
	
				//Get the root node to check it, and start traversing children
				System.Xml.XmlNode rootNode = xr.m_xmlDoc.FirstChild.NextSibling;
				if ( rootNode.Name != "LineFrac" )
					throw new System.FormatException("Not linefractal XML.");

				//Attributes
				String val = rootNode.Attributes["GridSize"].Value;
				// A missing attribute gives a null node and the Value read throws a
				// NullReferenceException, which passes this catch and reaches the caller's general
				// handler.
				gridSize = Int32.Parse(val);
				val = rootNode.Attributes["ShowFractalWhileEditing"].Value;
				showFractalWhileEditing = Boolean.Parse(val);

				//Child Nodes
				defaultColor = FractalXmlReader.ReadColor(rootNode.SelectSingleNode("DefaultColor"));

				FractalFrame ffTemp=null;
				FractalMovie fmTemp=null;
				if ( rootNode.SelectSingleNode("Fractal") != null )
					ffTemp = FractalFrame.XmlDeserialize(rootNode.SelectSingleNode("Fractal"));
				// A file without a movie element gets an empty movie instead of null.
				if ( rootNode.SelectSingleNode("FractalMovie") != null )
					fmTemp = FractalMovie.XmlDeserialize(rootNode.SelectSingleNode("FractalMovie"));

				if ( fmTemp == null )
					fmTemp = new FractalMovie();

				ffActive = ffTemp.Clone();
				// The movie object is replaced as a whole; appMode is set directly below without
				// SetMode, so the mode label and background are not updated here.
				fm = fmTemp;

				if ( ffActive != null )
					appMode = AppMode.EditFractal;
				else
					appMode = AppMode.EditMovie;
			}
			catch (FormatException e)
			{
				// Parse failures from Int32.Parse and Boolean.Parse are FormatExceptions too, so
				// they get the same "Could not load file" prefix.
				throw new FormatException("Could not load file: " + e.Message);
			}
		}

		/// <summary>SaveStateAsXml() - Save Our State to an XML file.</summary>
		private void SaveStateAsXml(System.IO.FileStream fs)
		{
			// Writes the root LineFrac element with Version, GridSize and ShowFractalWhileEditing
			// attributes, then the default color, frame and movie; the reader relies on these
			// names.
			FractalXmlWriter xw = new FractalXmlWriter(fs);

			xw.m_xmlTextWriter.WriteStartDocument(true);
			xw.m_xmlTextWriter.WriteStartElement("LineFrac", "");
			xw.m_xmlTextWriter.WriteAttributeString("Version", g_ProductVersion.ToString());
			xw.m_xmlTextWriter.WriteAttributeString("GridSize", gridSize.ToString());
			xw.m_xmlTextWriter.WriteAttributeString("ShowFractalWhileEditing", showFractalWhileEditing.ToString());
			xw.WriteColorElement("DefaultColor", defaultColor);

			if ( ffActive != null )
				ffActive.XmlSerialize("Fractal", ref xw);
			if ( fm != null )
				fm.XmlSerialize("FractalMovie", ref xw);

			xw.m_xmlTextWriter.WriteEndElement();
			xw.m_xmlTextWriter.WriteEndDocument();
			// Closing the XmlTextWriter also closes the stream beneath it.
			xw.m_xmlTextWriter.Close();
		}

		/// <summary>
		/// Scans forward from the current position for the bytes of sSearchFor, each character cast
		/// to a byte. On a match it sets the position to the match start plus the offset and
		/// returns true; at end of stream it returns false.
		/// </summary>
		private bool SeekToString(System.IO.FileStream fs, String sSearchFor, int OffsetFromStartOfString)
		{
			byte[] search = new byte[1000];
			byte[] pattern = new byte[sSearchFor.Length];
			long iStartPosition;
			int iBytesRead, i, j;
		
			for ( i = 0; i < sSearchFor.Length; i++ )
				pattern[i] = (byte) sSearchFor[i];
		
			iStartPosition = fs.Position;
			while ( (iBytesRead = fs.Read(search, 0, 1000)) > 0 )
			{
				// Tries each start offset at which the whole pattern still fits within the bytes
				// just read.
				for ( j = 0; j <= (iBytesRead-sSearchFor.Length); j++ )
				{
					for ( i = 0; i < sSearchFor.Length; i++ )
					{
						if ( search[j+i] != pattern[i] )
							break;
					}
					if ( i == sSearchFor.Length )
					{
						fs.Position = j+iStartPosition+OffsetFromStartOfString;
						return true;
					}
				}
				// step back so a match spanning two reads is not missed
				if ( iBytesRead == search.Length && sSearchFor.Length > 1 )
					fs.Position -= sSearchFor.Length - 1;
				// Records where the next buffer begins, so a match offset can be turned back into
				// a file position.
				iStartPosition = fs.Position;
			}
			return false;
		}

		private void SetFileStatus(String sFileName, String sLoadingSaving)
		{
			// For example "C:\a\b\tree.lf.gif" becomes "Loading fractal tree.lf.gif...".
			int indexOfFileName = sFileName.LastIndexOf("\\", sFileName.Length);
			if ( indexOfFileName != -1 )		//just show filename, not path
				sFileName = sFileName.Substring(indexOfFileName+1);
			SetStatus(sLoadingSaving+" "+sFileName+"...");
		}

		/// <summary>
		/// Returns true only when the file's XML was read in full. Any failure is shown in a
		/// message box, the status line notes it, and the stream is closed.
		/// </summary>
		private bool LoadFractal(String sFileName)
		{
			bool success = false;
			System.IO.FileStream fs = null;
			SetFileStatus(sFileName, "Loading fractal");
			try
			{
				fs = new System.IO.FileStream(sFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);

				// Assumes the name has at least 7 characters; only .lf.gif is accepted.
				String extension = sFileName.Substring(sFileName.Length-7,7).ToLower();
				switch ( extension )
				{
					case ".lf.gif":
						// An offset of 0 leaves the stream at the start of "<?xml", so the XML
						// reader starts at the declaration and skips the GIF bytes before it.
						if ( SeekToString(fs, "<?xml",  0) )
						{
							LoadStateFromXml(fs);
							fiCurrent = new System.IO.FileInfo(sFileName);
							UpdateTitle();
						}
						else
						{
							throw new Exception("This gif file does not appear to contain the imbeded line fractal data needed to open this file.");
						}
						break;

					default:
						throw new System.Exception(String.Format("Unrecognized file extension: {0}", extension));

				}
				// Applies the loaded frame's background color to the form.
				BackColor = ffActive.BackgroundColor;
				fs.Close();
				success = true;
				SetStatus(sFileName+" is loaded.");
			}
			catch (System.Exception e)
			{
				MessageBox.Show(this, e.Message, "File Load Error", MessageBoxButtons.OK);
				SetStatus(sFileName+" failed to load.");
				if ( fs != null )
					fs.Close();
			}
			return success;
		}

		/// <summary>MainForm_SizeChanged() -	Force a repaint whenever the window size changes.</summary>
		private void MainForm_SizeChanged(object sender, System.EventArgs e)
		{
			// Only the static views repaint on resize; the play and build modes already repaint on
			// every frame.
			switch ( appMode )
			{
				case AppMode.EditMovie:
				case AppMode.FractalDemo:
				case AppMode.EditFractal:
					Invalidate();
					break;

				case AppMode.DrawAllKeyFrames:
					// The cached composite was sized to the old visible area, so it is dropped and
					// rebuilt at the new size.
					allKeyFramesBitmap = null;
					Invalidate();
					break;
			}
		}

		/// <summary>PrintPage() -	Prints the current fractal on a page.</summary>
		private void PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
			// Works on a clone so that fitting to the page leaves the on-screen frame as it is.
			// The margins shrink by 4 pixels on each side, and abort is turned off for the print
			// drawing.
			FractalFrame ffCopy = ffActive.Clone();
			Rectangle rc = e.MarginBounds;
			rc = Rectangle.Inflate(rc, -4, -4);
			ffCopy.XformToFit(rc);
			FractalFrame.fAbortable = false;
			ffCopy.DrawFractalDirect(e.Graphics, rc, FractalFrame.RenderingFineness.Fine);
		}

		/// <summary>PrintAllKeyFrames() -	Prints all key frames of the movie on a page.</summary>
		private void PrintAllKeyFrames(object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
			// Works on a clone of the key frames only, drawn one over another on a single page at
			// fine detail.
			FractalMovie moviePrint = fm.CloneKeyFrames();
			Rectangle rc = e.MarginBounds;
			rc = Rectangle.Inflate(rc, -4, -4);

			// Must xform all keyframes TOGETHER to keep all frames relative to each other correctly
			// XformToFit is approximate in a way that centers the pic on the page
			moviePrint.XformToFit(rc);

			FractalFrame.fAbortable = false;
			for ( int i = 0; i < moviePrint.Count; i++ )
			{
				moviePrint[i].DrawFractalDirect(e.Graphics, rc, FractalFrame.RenderingFineness.Fine);
			}
		}

		/// <summary>Print_Fractal_Click() -		Prints the current fractal.</summary>
		private void Print_Fractal_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Create an instance of the document to print.
				System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();

				PrintDialog di = new PrintDialog();
				di.Document = pd;
				if ( di.ShowDialog() == DialogResult.OK )
				{
					// The page handler is attached only after the user confirms the dialog; any
					// printing exception is shown with its full text.
					pd.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.PrintPage);
					pd.Print();
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show("An error occurred while printing: " + exc.ToString(), "Printing error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>PrintAllKeyFrames_Click() -		Prints all key frames of the movie.</summary>
		private void PrintAllKeyFrames_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Create an instance of the document to print.
				System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();

				PrintDialog di = new PrintDialog();
				di.Document = pd;
				if ( di.ShowDialog() == DialogResult.OK )
				{
					pd.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.PrintAllKeyFrames);
					pd.Print();
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show("An error occurred while printing: " + exc.ToString(), "Printing error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>Fractal_Undo_Click() -		Undoes the last action.</summary>
		private void Fractal_Undo_Click(object sender, System.EventArgs e)
		{
			// The movie is restored only when a movie snapshot exists. Both slots are then
			// cleared, and the saved movie object is put back directly, not cloned.
			if ( ffUndo != null )
			{
				if ( fmUndo != null )
				{
					fm = fmUndo;
					fmUndo = null;
				}
				ffActive = ffUndo.Clone();
				ffUndo = null;
				Invalidate();
			}
		}

		/// <summary>Demo_Click() -	Show the Demo.</summary>
		private void Demo_Click(object sender, System.EventArgs e)
		{
			DemoClose();
			DemoPrep();
		}

		/// <summary>Fractal_New_Click() -		Gets a new Fractal to work on.</summary>
		private void Fractal_New_Click(object sender, System.EventArgs e)
		{
			// Snapshots both frame and movie before clearing, so Undo can bring back the previous
			// work.
			ffUndo = ffActive.Clone();
			ffActive.Clear();
			fmUndo = fm.CloneKeyFrames();
			fm.Clear();
			defaultColor = Color.Red;
			mouseMoveState = MouseMoveState.Normal;
			iDragPoint = -1;
			SetStatus("Click to add a point. Select a point and click to move it. Right click for options.");
			SetMode(AppMode.EditFractal);
			Invalidate(VisibleRectangle);
		}

		/// <summary>AddFractal_To_Movie_Click() - Adds the currently loaded Fractal to the end of the movie.</summary>
		private void AddFractal_To_Movie_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			// The active frame is marked as a key frame before it is cloned, so the copy added to
			// the movie is a key frame. The new frame becomes current; with three key frames, that
			// is index 2.
			ffActive.KeyFrame = true;
			fmUndo = fm.CloneKeyFrames();
			fm.Add(ffActive.Clone());
			fm.CurrentKeyFrame = fm.KeyFrameCount-1;
			SetStatus("The fractal movie now has "+fm.KeyFrameCount.ToString()+" key frames.");
		}

		/// <summary>EditFractal_Bisect_Line_Click() - Creates a point halfway between the two endpoints of this line.</summary>
		private void EditFractal_Bisect_Line_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			// Inserts the midpoint of the highlighted line's two points after its first point,
			// e.g. (10,20) and (30,60) give (20,40). It uses the default color and makes the new
			// point the drag point.
			iDragPoint = ffActive.HiliteLineIndex + 1;
			ffActive.Insert(ffActive.HiliteLineIndex + 1, new prFractalPoint(defaultColor, (ffActive[ffActive.HiliteLineIndex].X+ffActive[ffActive.HiliteLineIndex+1].X)/2, (ffActive[ffActive.HiliteLineIndex].Y+ffActive[ffActive.HiliteLineIndex+1].Y)/2, false ));
			Invalidate();
		}

		/// <summary>EditFractal_Select_Line_Click() - Selects/Unselects this line.</summary>
		private void EditFractal_Select_Line_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			ffActive[ffActive.HiliteLineIndex].Selected = !ffActive[ffActive.HiliteLineIndex].Selected;
			Invalidate();
		}

		/// <summary>WriteFractalToMovie_Click() - Overwrites the currently hilited movie frame with the currently loaded Fractal.</summary>
		private void WriteFractalToMovie_Click(object sender, System.EventArgs e)
		{
			fmUndo = fm.CloneKeyFrames();
			ffUndo = ffActive.Clone();
			// Overwrites only when a current key frame exists, then drops the generated frames
			// around it so they are rebuilt from the new content.
			if ( fm.CurrentKeyFrame != -1 )
			{
				fm[fm.IndexFromKeyFrameIndex(fm.CurrentKeyFrame)] = ffActive.Clone();
				fm.DropNonKeyFrames(fm.CurrentKeyFrame);
				SetStatus("Movie frame "+fm.CurrentKeyFrame.ToString()+" has been overwritten.");
			}
		}

		/// <summary>EditMovie_Click() - change to movie edit mode to edit the movie.</summary>
		private void EditMovie_Click(object sender, System.EventArgs e)
		{
			SetMode(AppMode.EditMovie);
		}

		/// <summary>PlayMovie_Slower_Click() - decrease the movie play frame rate and play it again.</summary>
		private void PlayMovie_Slower_Click(object sender, System.EventArgs e)
		{
			// A zero delay is bumped to 1 so that doubling can grow it again. From 30 the delays
			// run 60, 120, and on up to 15360, after which MoviePlaySpeedIsNotSlowest (delay below
			// 10000) hides this command.
			if ( m_moviePlayFrameDelay == 0 ) m_moviePlayFrameDelay = 1;
			m_moviePlayFrameDelay *= 2;
		}

		/// <summary>PlayMovie_Faster_Click() - increase the movie play frame rate and play it again.</summary>
		private void PlayMovie_Faster_Click(object sender, System.EventArgs e)
		{
			// Integer halving runs 30, 15, 7, 3, 1, 0; at 0, MoviePlaySpeedIsNotFastest hides the
			// command.
			m_moviePlayFrameDelay /= 2;
		}

		/// <summary>EditSelectedMovieFrame_Click() - Allows user to edit the currently selected movie frame.</summary>
		private void EditSelectedMovieFrame_Click(object sender, System.EventArgs e)
		{
			// Makes the highlighted key frame current, calls Copy on it with ffActive, and then
			// takes the background color from ffActive before entering edit mode.
			fm.CurrentKeyFrame = fm.HiliteKeyFrame;
			fm[fm.IndexFromKeyFrameIndex(fm.CurrentKeyFrame)].Copy(ffActive);
			BackColor = ffActive.BackgroundColor;
			SetMode(AppMode.EditFractal);
			SetStatus("Here's where you can delete, edit or move movie frames.  Right click for options.");
		}

		/// <summary>ViewSelectedMovieFrame_Click() - Allows user to view the currently selected movie frame.</summary>
		private void ViewSelectedMovieFrame_Click(object sender, System.EventArgs e)
		{
			// Same as the edit command, but enters display mode so the frame is rendered.
			fm.CurrentKeyFrame = fm.HiliteKeyFrame;
			fm[fm.IndexFromKeyFrameIndex(fm.CurrentKeyFrame)].Copy(ffActive);
			BackColor = ffActive.BackgroundColor;
			SetMode(AppMode.DrawFractal);
			SetStatus("This is a view of movie key frame "+fm.CurrentKeyFrame.ToString()+".");
		}

		/// <summary>CenterMovie_Click() - Center all the key frames of this movie.</summary>
		private void CenterMovie_Click(object sender, System.EventArgs e)
		{
			fmUndo = fm.CloneKeyFrames();
			ffUndo = ffActive.Clone();
			fm.CenterMovie(VisibleRectangle);
		}

		/// <summary>BuildAndShowMovie_Click() - Build and Play the current movie.</summary>
		private void BuildAndShowMovie_Click(object sender, System.EventArgs e)
		{
			SetMode(AppMode.BuildMovie);
		}

		/// <summary>PreviewMovie_Click() - Preview the current movie.</summary>
		private void PreviewMovie_Click(object sender, System.EventArgs e)
		{
			m_fBaseLineOnly = false;
			SetMode(AppMode.PreviewMovie);
		}

		/// <summary>PreviewMovieBaseLine_Click() - Preview only the base lines of the current movie.</summary>
		private void PreviewMovieBaseLine_Click(object sender, System.EventArgs e)
		{
			m_fBaseLineOnly = true;
			SetMode(AppMode.PreviewMovie);
		}

		/// <summary>DrawAllKeyFrames_Click() - Draw all of the key frames of the current movie.</summary>
		private void DrawAllKeyFrames_Click(object sender, System.EventArgs e)
		{
			SetMode(AppMode.DrawAllKeyFrames);
		}

		/// <summary>LoadMovie() - Load the given movie file.</summary>
		private bool LoadMovie(String sFileName)
		{
			// The stream is opened before the try, so a file that cannot be opened throws out of
			// this method. The undo snapshots are taken first, so the old movie can be restored
			// after a failed load, which clears fm.
			bool success = false;
			SetFileStatus(sFileName, "Loading movie");
			System.IO.FileStream fs = new System.IO.FileStream(sFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			fmUndo = fm.CloneKeyFrames();	//save the prior current movie in case of failure etc.
			ffUndo = ffActive.Clone();
			try
			{
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter deserializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				// The binder limits the types the formatter may create to the movie's own types.
				deserializer.Binder = new MovieBinder();
				fm = (FractalMovie) deserializer.Deserialize(fs);
				SetStatus(sFileName+" is loaded.");
				success = true;
			}
			catch (System.Exception e)
			{
				MessageBox.Show(this, e.Message, "File Load Error", MessageBoxButtons.OK);
				SetStatus(sFileName+" load failed.");
				fm.Clear();
			}
			fs.Close();
			return success;
		}

		/// <summary>MovieBinder - Lets a movie file name only the types that a movie is made of.</summary>
		private class MovieBinder : System.Runtime.Serialization.SerializationBinder
		{
			static readonly Type[] aMovieTypes = { typeof(FractalMovie), typeof(FractalFrame), typeof(prFractalPoint), typeof(ArrayList), typeof(Color), typeof(Rectangle), typeof(Bitmap) };

			/// <summary>
			/// Matches the type's full name against the list and ignores the assembly name; any
			/// other type throws, and LoadMovie's catch reports it as a load error.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				foreach ( Type t in aMovieTypes )
					if ( t.FullName == typeName )
						return t;
				throw new System.Runtime.Serialization.SerializationException(typeName+" is not part of a line fractal movie.");
			}
		}

		/// <summary>SwapFrames_Click() - swap movie key frame.</summary>
		private void SwapFrames_Click(object sender, System.EventArgs e)
		{
			// Swaps the current and highlighted key frames through a cloned temporary, then
			// repaints only those two tiles of the edit view.
			FractalFrame ffTemp = fm[fm.IndexFromKeyFrameIndex(fm.CurrentKeyFrame)].Clone();
			fm[fm.IndexFromKeyFrameIndex(fm.CurrentKeyFrame)] = fm[fm.IndexFromKeyFrameIndex(fm.HiliteKeyFrame)];
			fm[fm.IndexFromKeyFrameIndex(fm.HiliteKeyFrame)] = ffTemp.Clone();
			Invalidate(fm.EditViewRectangleArea(VisibleRectangle, fm.CurrentKeyFrame));
			Invalidate(fm.EditViewRectangleArea(VisibleRectangle, fm.HiliteKeyFrame));
			SetStatus("Frame "+fm.CurrentKeyFrame.ToString()+" and "+fm.HiliteKeyFrame.ToString()+" have been swapped.");
		}

		/// <summary>SelectFrame_Click() - select movie key frame.</summary>
		private void SelectFrame_Click(object sender, System.EventArgs e)
		{
			fm.CurrentKeyFrame = fm.HiliteKeyFrame;
			Invalidate(fm.EditViewRectangleArea(VisibleRectangle, fm.CurrentKeyFrame));
			SetStatus("Frame "+fm.CurrentKeyFrame.ToString()+" has been selected.");
		}

		/// <summary>DeleteFrame_Click() - delete movie key frame.</summary>
		private void DeleteFrame_Click(object sender, System.EventArgs e)
		{
			// The status is set before removing, while the highlighted index still names the frame
			// being deleted.
			SetStatus("Frame "+fm.HiliteKeyFrame.ToString()+" has been deleted.");
			fm.Remove(fm.IndexFromKeyFrameIndex(fm.HiliteKeyFrame));
			Invalidate();
		}

		/// <summary>EditFractal_Line_Color_Click() - Let the user select a new color for the currently selected line.</summary>
		private void EditFractal_Line_Color_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			UpdateFractalPointColor(ffActive.HiliteLineIndex);
		}

		/// <summary>EditFractal_Lines_Color_Click() - Let the user select a new color for all of the selected lines.</summary>
		private void EditFractal_Lines_Color_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			UpdateSelectedLinesColor();
		}

		/// <summary>EditFractal_Line_Opacity_Click() - Let the user select a new opacity for the currently selected line.</summary>
		private void EditFractal_Line_Opacity_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			UpdateFractalPointOpacity(ffActive.HiliteLineIndex);
		}

		/// <summary>EditFractal_Lines_Opacity_Click() - Let the user select a new opacity for all of the selected lines.</summary>
		private void EditFractal_Lines_Opacity_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			UpdateSelectedLinesOpacity();
		}

		/// <summary>EditFractal_DrawFractal_Click() - Let the user select DrawFractal Mode.</summary>
		private void EditFractal_DrawFractal_Click(object sender, System.EventArgs e)
		{
			SetMode(AppMode.DrawFractal);
		}

		/// <summary>DrawFractal_EditFractal_Click() - Let the user select EditFractal Mode.</summary>
		private void DrawFractal_EditFractal_Click(object sender, System.EventArgs e)
		{
			SetMode(AppMode.EditFractal);
		}

		/// <summary>EditFractal_Line_Transparent_Click() - Let the user select whether the line will burn any pixels.</summary>
		private void EditFractal_Line_Transparent_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			ffActive[ffActive.HiliteLineIndex].Transparent = !ffActive[ffActive.HiliteLineIndex].Transparent;
			// The status is set first; if the change makes the fractal non-convergent, the flag is
			// flipped back and the status is replaced.
			if ( ffActive[ffActive.HiliteLineIndex].Transparent )
				SetStatus("This line will not be drawn when the fractal is shown.");
			else
				SetStatus("This line will now be drawn when the fractal is shown.");
			if ( !ffActive.IsConvergent )
			{
				ffActive[ffActive.HiliteLineIndex].Transparent = !ffActive[ffActive.HiliteLineIndex].Transparent;
				SetStatus("Changing the transparency would have made the fractal divergent.  Change aborted.");
			}
			Invalidate();
		}

		/// <summary>EditFractal_Lines_Transparent_Click() - Let the user select whether the lines will burn any pixels.</summary>
		private void EditFractal_Lines_Transparent_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			// All selected lines get the opposite of the highlighted line's flag. A line whose
			// change breaks convergence is forced transparent, and the status reports the chosen
			// state rather than each line's result.
			bool state = !ffActive[ffActive.HiliteLineIndex].Transparent;
			for ( int i = 0; i < ffActive.Count; i++ )
			{
				if ( ffActive[i].Selected )
				{
					ffActive[i].Transparent = state;
					if ( !ffActive.IsConvergent )
					{
						ffActive[i].Transparent = true;
					}
				}
			}
			if ( state )
				SetStatus("These line(s) will not be drawn when the fractal is shown.");
			else
				SetStatus("These line(s) will now be drawn when the fractal is shown.");
			Invalidate();
		}

		private void EditFractal_Clear_Selection_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			ffActive.ClearSelection();
			Invalidate();
		}

		private void EditFractal_ToggleAllSelection_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			ffActive.ToggleAllSelection();
			Invalidate();
		}

		/// <summary>EditFractal_Preview_While_Editing_Click() - Enable/Disable display of fractal while editing.</summary>
		private void EditFractal_Preview_While_Editing_Click(object sender, System.EventArgs e)
		{
			// Only the preview flag changes, so this command records no undo.
			showFractalWhileEditing = !showFractalWhileEditing;
			Invalidate();
			SetStatus("Fractal preview while editing is now "+(showFractalWhileEditing?" on.":" off."));
		}

		/// <summary>XformFractalToGrid_Click() - Snap fractal to grid.</summary>
		private void XformFractalToGrid_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			ffActive.AlignToGrid(gridSize);
			Invalidate();
		}

		/// <summary>Center_Fractal_Click() - Centers the fractal.</summary>
		private void Center_Fractal_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			ffActive.Center(VisibleRectangle);
			Invalidate();
		}

		/// <summary>XformFractalToFit_Click() - Transform fractal to fit.</summary>
		private void XformFractalToFit_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			SetStatus("Transforming fractal...");
			// A 2-pixel margin keeps the fitted fractal off the window edges.
			Rectangle rect = VisibleRectangle;
			rect.Inflate(-2,-2);
			ffActive.XformToFit(rect);
			Invalidate();
			SetStatus("");
		}

		/// <summary>XformMovieToFit_Click() - Transform movie to fit.</summary>
		private void XformMovieToFit_Click(object sender, System.EventArgs e)
		{
			fmUndo = fm.CloneKeyFrames();
			ffUndo = ffActive.Clone();
			Rectangle rect = VisibleRectangle;
			rect.Inflate(-2,-2);
			fm.XformToFit(rect);
			// The composite bitmap showed the old key frame positions, so it is dropped.
			allKeyFramesBitmap = null;
			Invalidate();
		}

		/// <summary>EditFractal_Show() - Show the fractal instead of editing it.</summary>
		private void EditFractal_Show(object sender, System.EventArgs e)
		{
			SetMode(AppMode.DrawFractal);
		}

		/// <summary>EditFractal_Edit() - Edit the fractal instead of viewing it.</summary>
		private void EditFractal_Edit(object sender, System.EventArgs e)
		{
			SetMode(AppMode.EditFractal);
		}

		/// <summary>EditFractal_Change_Background_Color_Click() - Let the user select a new background color for this fractal.</summary>
		private void EditFractal_Change_Background_Color_Click(object sender, System.EventArgs e)
		{
			ColorDialog dlg = new ColorDialog();

			dlg.Color = BackColor;
			if ( dlg.ShowDialog(this) == DialogResult.OK )
			{
				// Sets the window background first, then records the undo and updates the frame,
				// whose ForceRedraw discards any cached rendering.
				BackColor = dlg.Color;
				ffUndo = ffActive.Clone();
				ffActive.BackgroundColor = dlg.Color;
				ffActive.ForceRedraw();
			}
		}

		/// <summary>Exit_Click() - Exit this application.</summary>
		private void Exit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>EditFractal_Delete_Point_Click() - Deletes the selected point.</summary>
		private void EditFractal_Delete_Point_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			// Removes the highlighted point; if the fractal stops converging, the point is put
			// back at its old index.
			int i = ffActive.HilitePointIndex;
			if ( i != -1 )
			{
				prFractalPoint aPoint = ffActive[i];
				ffActive.Remove(i);
				if ( !ffActive.IsConvergent )
				{
					// The point was the last one when its index equals the new count, so Add
					// appends it; otherwise Insert restores it in place.
					if ( i == ffActive.Count )
					{
						ffActive.Add(aPoint);
					}
					else
					{
						ffActive.Insert(i, aPoint);
					}
					SetStatus("Deleting this point would make the fractal non-converging.");
				}
				else
					SetStatus("Point "+i+" has been removed.");
				Invalidate();
			}
		}

		/// <summary>FlipFractalHorizontally_Click() -		Flips the fractal about the currently selected endpoints' center of symmetry.</summary>
		private void FlipFractalHorizontally_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			// A highlighted line takes priority: the mirror axis runs through the midpoint of its
			// two points; otherwise it runs through the highlighted point. With neither, nothing
			// changes apart from the undo snapshot.
			int i = ffActive.HiliteLineIndex;
			if ( i != -1 )
			{
				ffActive.FlipFrameHorizontally(ffActive[i].Bisect(ffActive[i+1]).Xi);
				Invalidate();
			}
			else
			{
				i = ffActive.HilitePointIndex;
				if ( i != -1 )
				{
					ffActive.FlipFrameHorizontally(ffActive[i].Xi);
					Invalidate();
				}
			}
		}

		/// <summary>FlipFractalVertically_Click() -		Flips the fractal about the currently selected endpoints' center of symmetry.</summary>
		private void FlipFractalVertically_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			int i = ffActive.HiliteLineIndex;
			if ( i != -1 )
			{
				ffActive.FlipFrameVertically(ffActive[i].Bisect(ffActive[i+1]).Yi);
				Invalidate();
			}
			else
			{
				i = ffActive.HilitePointIndex;
				if ( i != -1 )
				{
					ffActive.FlipFrameVertically(ffActive[i].Yi);
					Invalidate();
				}
			}
		}

		/// <summary>ZoomIn10_Click() -			Zooms in on the fractal (i.e. makes it bigger).</summary>
		private void ZoomIn10_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			// The zoom scales about the last mouse-down position, by 1.10 here, 2.0 for the 50
			// percent zoom-in, 0.5 for the 50 percent zoom-out and 0.9 for the 10 percent
			// zoom-out.
			ffActive.ZoomAboutPoint(m_LastMouseDownPosition, 1.10f, 1.10f);
			Invalidate();
		}

		/// <summary>ZoomIn50_Click() -			Zooms in on the fractal (i.e. makes it bigger).</summary>
		private void ZoomIn50_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			ffActive.ZoomAboutPoint(m_LastMouseDownPosition, 2.00f, 2.00f);
			Invalidate();
		}

		/// <summary>ZoomOut50_Click() -		Zooms out on the fractal.</summary>
		private void ZoomOut50_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			ffActive.ZoomAboutPoint(m_LastMouseDownPosition, 0.50f, 0.50f);
			Invalidate();
		}

		/// <summary>ZoomOut10_Click() -		Zooms out on the fractal.</summary>
		private void ZoomOut10_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			ffActive.ZoomAboutPoint(m_LastMouseDownPosition, 0.90f, 0.90f);
			Invalidate();
		}

		/// <summary>PanDown10_Click() - Slides the entire displayed fractal down.</summary>
		private void PanDown10_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			// The step uses the whole window's size, borders included, e.g. a height of 400 pans
			// 40 pixels here and 200 for the 50 percent commands.
			ffActive.Pan(FractalFrame.ePanDirection.Down, Height/10);
			Invalidate();
		}

		/// <summary>PanDown50_Click() - Slides the entire displayed fractal down.</summary>
		private void PanDown50_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			ffActive.Pan(FractalFrame.ePanDirection.Down, Height/2);
			Invalidate();
		}

		/// <summary>PanRight10_Click() - Slides the entire displayed fractal right.</summary>
		private void PanRight10_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			ffActive.Pan(FractalFrame.ePanDirection.Right, Width/10);
			Invalidate();
		}

		/// <summary>PanRight50_Click() - Slides the entire displayed fractal right.</summary>
		private void PanRight50_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			ffActive.Pan(FractalFrame.ePanDirection.Right, Width/2);
			Invalidate();
		}

		/// <summary>PanLeft10_Click() -		Slides the entire displayed fractal left.</summary>
		private void PanLeft10_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			ffActive.Pan(FractalFrame.ePanDirection.Left, Width/10);
			Invalidate();
		}

		/// <summary>PanLeft50_Click() -		Slides the entire displayed fractal left.</summary>
		private void PanLeft50_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			ffActive.Pan(FractalFrame.ePanDirection.Left, Width/2);
			Invalidate();
		}

		/// <summary>PanUp10_Click() -		Slides the entire displayed fractal up.</summary>
		private void PanUp10_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			ffActive.Pan(FractalFrame.ePanDirection.Up, Height/10);
			Invalidate();
		}

		/// <summary>PanUp50_Click() -		Slides the entire displayed fractal up.</summary>
		private void PanUp50_Click(object sender, System.EventArgs e)
		{
			ffUndo = ffActive.Clone();
			ffActive.Pan(FractalFrame.ePanDirection.Up, Height/2);
			Invalidate();
		}

		/// <summary>MainForm_DragEnter() - DragEvent (enter window) handler</summary>
		private void MainForm_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Accepts only file-name drops; without a file name the effect stays None and Windows
			// refuses the drop.
			if ( e.Data.GetDataPresent("FileNameW", true ) )
			{
				e.Effect = DragDropEffects.Copy;
			}
		}
		
		/// <summary>MainForm_DragDrop() - DragEvent (drop) handler</summary>
		private void MainForm_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only the first dropped file is loaded, and it is shown in display mode if it loads.
			String[] astrArgs = (String[]) e.Data.GetData("FileNameW", true);
				
			if ( LoadFractal(astrArgs[0]) )
			{
				SetMode(AppMode.DrawFractal);
				Invalidate();
			}
		}

		/// <summary>btnStopDemo_Click() - Demo close button handler</summary>
		private void btnStopDemo_Click(object sender, System.EventArgs e)
		{
			DemoClose();
		}
		
		/// <summary>btnNext_Click() - Button handler for the next demo window</summary>
		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// Ends the demo after the last page, then repaints for either the next page or edit
			// mode.
			if ( intro.NextPage() == Intro.ePage.NoMorePages )
				DemoClose();
			Invalidate();
		}

		/// <summary>Fine_RenderingFineness_Click() -	User wants fractal drawn fine.</summary>
		private void Fine_RenderingFineness_Click(object sender, System.EventArgs e)
		{
			// MinimumLineLength is static and shared by every frame, so the active frame and the
			// whole movie drop their cached renderings and the composite is rebuilt.
			if ( FractalFrame.MinimumLineLength != FractalFrame.RenderingFineness.Fine )
			{
				FractalFrame.MinimumLineLength = FractalFrame.RenderingFineness.Fine;
				ffActive.ForceRedraw();
				fm.ForceRedraw();
				allKeyFramesBitmap = null;
				Invalidate();
			}
		}
		
		/// <summary>Medium_RenderingFineness_Click() -		User wants fractal drawn medium.</summary>
		private void Medium_RenderingFineness_Click(object sender, System.EventArgs e)
		{
			if ( FractalFrame.MinimumLineLength != FractalFrame.RenderingFineness.Medium )
			{
				FractalFrame.MinimumLineLength = FractalFrame.RenderingFineness.Medium;
				ffActive.ForceRedraw();
				fm.ForceRedraw();
				allKeyFramesBitmap = null;
				Invalidate();
			}
		}
		
		/// <summary>Coarse_RenderingFineness_Click() -		User wants fractal drawn coarse.</summary>
		private void Coarse_RenderingFineness_Click(object sender, System.EventArgs e)
		{
			if ( FractalFrame.MinimumLineLength != FractalFrame.RenderingFineness.Coarse )
			{
				FractalFrame.MinimumLineLength = FractalFrame.RenderingFineness.Coarse;
				ffActive.ForceRedraw();
				fm.ForceRedraw();
				allKeyFramesBitmap = null;
				Invalidate();
			}
		}
		
		/// <summary>SetGrid_Click() -		Lets the user set grid line visibility.</summary>
		private void SetGrid_Click(object sender, System.EventArgs e)
		{
			GridSize g = new GridSize(gridSize);
			if ( g.ShowDialog(this) == DialogResult.OK )
			{
				// Takes effect on the next drag or Align to Grid; existing points are not moved.
				gridSize = g.iGridSize;
			}
		}
		
		/// <summary>FullScreen_Click() -		Lets the user set the window into full screen mode.</summary>
		private void FullScreen_Click(object sender, System.EventArgs e)
		{
			fFullScreen = !fFullScreen;
			if ( fFullScreen )
			{
				lbStatus.Visible = false;
				lbMode.Visible = false;
				lbModeText.Visible = false;
				// Saves the size before going borderless and maximized. On the way back, the
				// window is first set to Normal so that the restored size applies.
				restoredSize = base.Size;
				FormBorderStyle = FormBorderStyle.None;
				WindowState = FormWindowState.Maximized;
			}
			else
			{
				lbStatus.Visible = true;
				lbMode.Visible = true;
				lbModeText.Visible = true;
				FormBorderStyle = FormBorderStyle.Sizable;
				WindowState = FormWindowState.Normal;
				base.Size = restoredSize;
			}
		}
		#endregion
			
		#region Color & Opacity Handlers
		/// <summary>UpdateFractalPointColor() - Update the color of the given fractal point.</summary>
		private void UpdateFractalPointColor(int index)
		{
			ColorDialog dlg = new ColorDialog();

			dlg.Color = ffActive[index].Color;
			if ( dlg.ShowDialog(this) == DialogResult.OK )
			{
				// Keeps the line's alpha and takes only the dialog's RGB, e.g. a half-opaque line
				// stays half-opaque. The chosen color also becomes the default for new points.
				Color c = ffActive[index].Color;
				ffUndo = ffActive.Clone();
				ffActive[index].Color = Color.FromArgb(c.A, dlg.Color);
				defaultColor = dlg.Color;
				SetStatus("The line color has been updated.");
			}
			// Repaints even when the dialog is cancelled.
			Invalidate();
		}

		/// <summary>UpdateSelectedLinesColor() - Update the color of the selected lines.</summary>
		private void UpdateSelectedLinesColor()
		{
			ColorDialog dlg = new ColorDialog();
			// The dialog starts on the highlighted line's color, or on the default color when no
			// line is highlighted.
			if ( ffActive.HiliteLineIndex == -1 )
				dlg.Color = defaultColor;
			else
				dlg.Color = ffActive[ffActive.HiliteLineIndex].Color;
			if ( dlg.ShowDialog(this) == DialogResult.OK )
			{
				ffUndo = ffActive.Clone();
				for ( int i = 0; i < ffActive.Count; i++ )
				{
					if ( ffActive[i].Selected )
					{
						Color c = ffActive[i].Color;
						ffActive[i].Color = Color.FromArgb(c.A, dlg.Color);
					}
				}
				SetStatus("The selected line(s) have been updated.");
				defaultColor = dlg.Color;
			}
			Invalidate();
		}

		/// <summary>UpdateFractalPointOpacity() - Update the opacity of the given fractal point.</summary>
		private void UpdateFractalPointOpacity(int index)
		{
			OpacityDlg dlg = new OpacityDlg(ffActive[index].Color.A);
			if ( dlg.ShowDialog(this) == DialogResult.OK )
			{
				ffUndo = ffActive.Clone();
				Color c = ffActive[index].Color;
				// Replaces only the alpha channel and keeps the line's RGB.
				ffActive[index].Color = Color.FromArgb(dlg.iOpacity, c.R, c.G, c.B);
				SetStatus("The line opacity has been updated.");
				Invalidate();
			}
		}

		/// <summary>UpdateSelectedLinesOpacity() - Update the opacity of the selected lines.</summary>
		private void UpdateSelectedLinesOpacity()
		{
			int iOpacity = 0;
			int iSelectedLines = 0;
			foreach ( prFractalPoint p in ffActive )
			{
				if ( p.Selected )
				{
					iOpacity += p.Color.A;
					iSelectedLines++;
				}
			}
			// The dialog opens at the average alpha of the selected lines, in integer division,
			// e.g. 255 and 127 give 191.
			iOpacity /= iSelectedLines;
			{
				OpacityDlg dlg = new OpacityDlg(iOpacity);
				if ( dlg.ShowDialog(this) == DialogResult.OK )
				{
					ffUndo = ffActive.Clone();
					for ( int i = 0; i < ffActive.Count; i++ )
					{
						if ( ffActive[i].Selected )
						{
							Color c = ffActive[i].Color;
							ffActive[i].Color = Color.FromArgb(dlg.iOpacity, c.R, c.G, c.B);
						}
					}
					SetStatus("The line opacity has been updated.");
					Invalidate();
				}
			}
		}
		#endregion
			
		#region Status Line and Mode Display
		/// <summary>SetStatus() - Set the text of the status window.</summary>
		private void SetStatus(String s)
		{
			lbStatus.Text = s;
			// Forces the label to repaint now, so the message appears even during long drawing
			// loops that would delay normal painting.
			lbStatus.Update();
			dtStatusLastSet = DateTime.Now;
		}

		/// <summary>CheckStatus() - Check the status line to see if it should be erased.</summary>
		private void CheckStatus()
		{
			// Blanks a status message that is more than three seconds old.
			if ( lbStatus.Text.Length > 0 && DateTime.Now > dtStatusLastSet.AddSeconds(3) )
			{
				lbStatus.Text = "";
			}
		}
		#endregion

		#region Menu Creation Handlers
		/// <summary>
		/// ANDs one test for each flag set in the mask; a mask of None passes. For example
		/// LineHilighted|MoreThan1Frame needs a highlighted line and at least two movie frames.
		/// </summary>
		private bool AreAllConditionsTrue(eCondition conditions)
		{
			bool conditionMet=true;
			
			if ( (conditions & eCondition.LineHilighted) != 0 )
				conditionMet &=  (ffActive.HiliteLineIndex != -1);

			if ( (conditions & eCondition.PointHilighted) != 0 )
				conditionMet &=  (ffActive.HilitePointIndex != -1);

			if ( (conditions & eCondition.LinesSelected) != 0 )
				conditionMet &=  (ffActive.AreAnyLinesSelected);

			if ( (conditions & eCondition.Not_LinesSelected) != 0 )
				conditionMet &=  !(ffActive.AreAnyLinesSelected);

			if ( (conditions & eCondition.GridSizeIsNot1) != 0 )
				conditionMet &=  (gridSize > 1);

			if ( (conditions & eCondition.AnyLinesUnselected) != 0 )
				conditionMet &=  ffActive.AreAnyLinesNotSelected;

			if ( (conditions & eCondition.MoreThan1Point) != 0 )
				conditionMet &=  (ffActive.Count > 1);

			if ( (conditions & eCondition.AnyPointsExist) != 0 )
				conditionMet &=  (ffActive.Count > 0);

			if ( (conditions & eCondition.NoLinesSelected) != 0 )
				conditionMet &=  !(ffActive.AreAnyLinesSelected);

			if ( (conditions & eCondition.HilitedKeyFrameIsNotCurrent) != 0 )
				conditionMet &=  (fm.HiliteKeyFrame != fm.CurrentKeyFrame);

			if ( (conditions & eCondition.HasCurrentKeyFrame) != 0 )
				conditionMet &=  (fm.CurrentKeyFrame != -1);

			if ( (conditions & eCondition.HasHilitedKeyFrame) != 0 )
				conditionMet &=  (fm.HiliteKeyFrame != -1);

			if ( (conditions & eCondition.MoreThan1Frame) != 0 )
				conditionMet &=  (fm.Count > 1);

			if ( (conditions & eCondition.MoviePlaySpeedIsNotSlowest) != 0 )
				conditionMet &=  (m_moviePlayFrameDelay < 10000);

			if ( (conditions & eCondition.MoviePlaySpeedIsNotFastest) != 0 )
				conditionMet &=  (m_moviePlayFrameDelay > 0);

			if ( (conditions & eCondition.MouseStateNormal) != 0 )
				conditionMet &=  (mouseMoveState == MouseMoveState.Normal);

			if ( (conditions & eCondition.NotAllLinesSelected) != 0 )
				conditionMet &=  ffActive.AreAnyLinesNotSelected;

			if ( (conditions & eCondition.CanUndoFractal) != 0 )
				conditionMet &=  (ffUndo != null);

			if ( (conditions & eCondition.IsNotDrawingFractal) != 0 )
				conditionMet &=  (ffActive.fIsDrawingFractal == false);

			return conditionMet;
		}
			
		private void InitializeMenus()
		{
			// Fills the command rows, then the group tree that refers to them.
			InitializeMenuItems();
			InitializeMenuGroups();
		}

		/// <summary>GetMICheckedState() - Gets the Checkmark state for the given menu item .</summary>
		private bool GetMICheckedState(eMenuItem emi)
		{
			bool fChecked = false;
			// Only these entries show a check mark. The line-related ones read the highlighted
			// line, so they need a valid HiliteLineIndex when the menu is built.
			switch ( emi )
			{
				case eMenuItem.Detail_Fine:		fChecked = (FractalFrame.MinimumLineLength == FractalFrame.RenderingFineness.Fine);		break;
				case eMenuItem.Detail_Medium:	fChecked = (FractalFrame.MinimumLineLength == FractalFrame.RenderingFineness.Medium);		break;
				case eMenuItem.Detail_Coarse:		fChecked = (FractalFrame.MinimumLineLength == FractalFrame.RenderingFineness.Coarse);		break;
				case eMenuItem.FullScreen:					fChecked = fFullScreen;																				break;
				case eMenuItem.Change_Line_Draw_State:		fChecked = ffActive[ffActive.HiliteLineIndex].Transparent;											break;
				case eMenuItem.Toggle_Line_Selection:		fChecked = ffActive[ffActive.HiliteLineIndex].Selected;												break;
				case eMenuItem.Change_Selection_Draw_State:fChecked = ffActive[ffActive.HiliteLineIndex].Transparent;								break;
				case eMenuItem.Preview_While_Editing_Fractal:	fChecked = showFractalWhileEditing;																break;
			}
			return fChecked;
		}

		/// <summary>GetMIText() -	Set the Menu Item Text.</summary>
		private string GetMIText(eMenuItem emi)
		{
			sMenuEntry item = aMenuData[(int) emi];
			String sNewText = item.text;
			switch ( emi )
			{
				// Fills the placeholders in the entry text with live values.
				// Add_Fractal_To_Movie_Frame shows CurrentKeyFrame + 1, e.g. 3 when frame 2 is
				// current.
				case eMenuItem.Set_Grid_Size:									sNewText = string.Format(sNewText, gridSize.ToString());								break;
				case eMenuItem.Add_Fractal_To_Movie_Frame:						sNewText = string.Format(sNewText, fm.CurrentKeyFrame+1);								break;
				case eMenuItem.Write_Fractal_Over_Movie_Frame:					sNewText = string.Format(sNewText, fm.CurrentKeyFrame);									break;
				case eMenuItem.Select_Movie_Frame:									sNewText = string.Format(sNewText, fm.HiliteKeyFrame.ToString());						break;
				case eMenuItem.Swap_Movie_Frames:									sNewText = string.Format(sNewText, fm.HiliteKeyFrame.ToString(), fm.CurrentKeyFrame.ToString());	break;
				case eMenuItem.Delete_Frame:
				case eMenuItem.Edit_Frame:
				case eMenuItem.View_Frame:											sNewText = string.Format(sNewText, fm.HiliteKeyFrame.ToString());						break;
			}
			// A tab before the shortcut makes Windows menus align it in a right-hand column.
			if ( item.shortcut.Length > 0 )
				sNewText = sNewText + "\t(" + item.shortcut + ")";
			return sNewText;
		}

		/// <summary>DoMenuItemOnKey() -		Get whichever menu item corresponds with this key/modifier.</summary>
		private bool DoMenuItemOnKey(System.Windows.Forms.Keys key, System.Windows.Forms.Keys modifiers, AppMode currentMode)
		{
			bool itemFound=false;
			foreach ( sMenuEntry a in aMenuData )
			{
				// The first matching row in table order wins. The entry's mode mask must contain
				// every bit of the current mode, and a row with no handler is skipped; the handler
				// is called with null arguments.
				if (	(a.keyCode == key)												&&
						(a.modifiers == modifiers)										&&
						AreAllConditionsTrue(a.conditions)								&&
						((a.appMode & currentMode) == currentMode) 						&&
						a.handler != null )
				{
					a.handler(null, null);
					itemFound = true;
					break;
				}
			}
			return itemFound;
		}

		/// <summary>AddMI() -			Adds a menu item to the current menu.</summary>
		private void AddMI(eMenuItem emi, ref System.Collections.ArrayList al)
		{
			sMenuEntry item = aMenuData[(int) emi];

			// Skips entries whose conditions fail or whose mode mask shares no bit with the
			// current mode.
			if ( !AreAllConditionsTrue(item.conditions) )
				return;
			if ( (appMode & item.appMode) == 0 )
				return;

			MenuItem mi = new MenuItem(GetMIText(emi), item.handler);
			mi.Checked = GetMICheckedState(emi);
			al.Add(mi);
		}

		/// <summary>AddMG() -			Adds a menu group to the current menu.</summary>
		private void AddMG(eMenuGroup emg, ref System.Collections.ArrayList al)
		{
			// Builds one submenu level recursively. A group with no visible children is left out,
			// and a group with empty text has its items added directly to the parent list.
			sMenuGroup amg = aMenuGroup[(int) emg];

			// Check flags to see if any action applies -- if so, add the menu group
			if ( !AreAllConditionsTrue(amg.conditions) )
						return;
			if ( (appMode & amg.appMode) == 0 )
				return;

			// Check for MenuItems and for MenuGroups and add them if conditions are right
			ArrayList al2 = new ArrayList();

			foreach ( sMenuItemOrGroup g in amg.amiog )
			{
				if ( g.emg != eMenuGroup.None )
				{
					AddMG(g.emg, ref al2);
				}
				else
				{
					AddMI(g.emi, ref al2);
				}
			}

			//If there were any items of either sort in the group, add them
			if ( al2.Count > 0 )
			{
				if ( amg.text.Length > 0 )
				{
					al.Add(new MenuItem(amg.text, (MenuItem[]) al2.ToArray(typeof(MenuItem))));
				}
				else	//Caution:	will only work if the group is not a subgroup...
				{
					al.AddRange((MenuItem[])al2.ToArray(typeof(MenuItem)));
				}
			}
		}

		/// <summary>SetMode() -			Sets the mode.</summary>
		private void SetMode(AppMode m)
		{
			// Sets the mode label and background for each mode. PlayMovie and DrawAllKeyFrames
			// keep the current background, and PreviewMovie has no case, so its label keeps the
			// previous text.
			switch ( m )
			{
				case AppMode.DrawFractal:
					lbModeText.Text = "Fractal Display";
					BackColor = ffActive.BackgroundColor;
					break;
				case AppMode.BuildMovie:
					lbModeText.Text = "Build Movie";
					BackColor = Color.Black;
					break;
				case AppMode.EditFractal:
					lbModeText.Text = "Fractal Edit";
					BackColor = ffActive.BackgroundColor;
					break;
				case AppMode.EditMovie:
					lbModeText.Text = "Movie Edit";
					BackColor = Color.Black;
					break;
				case AppMode.FractalDemo:
					lbModeText.Text = "Demo";
					BackColor = Color.Black;
					break;
				case AppMode.PlayMovie:
					lbModeText.Text = "Play Movie";
					break;
				case AppMode.DrawAllKeyFrames:
					allKeyFramesBitmap = null;
					lbModeText.Text = "Draw Key Frames";
					break;
			}
			// appMode still holds the old mode here, so the status message and full repaint happen
			// only on a real change.
			if ( appMode != m )
			{
				SetStatus("Mode changed.");
				Invalidate();
			}
			appMode = m;
			// Repaints the labels at once, because the animated modes keep the message queue busy.
			lbMode.Update();
			lbModeText.Update();
			lbMode.Invalidate();
			lbModeText.Invalidate();
		}
		#endregion
			
		#region Mouse & Keyboard Handlers
		/// <summary>contextMenu_Popup() -	User pressed the Right mouse button to get a context menu.</summary>
		private void contextMenu_Popup(object sender, System.EventArgs e)
		{
			// Erase previous menu
			contextMenu.MenuItems.Clear();
			// Rebuilds the whole popup from the Root group, so conditions are checked against the
			// state at the moment of the click.
			ArrayList al = new ArrayList();
			AddMG(eMenuGroup.Root, ref al);
			contextMenu.MenuItems.AddRange((MenuItem[])al.ToArray(typeof(MenuItem)));
		}

		private void MainForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// The result of DoMenuItemOnKey is ignored; a key with no matching command does
			// nothing.
			System.Diagnostics.Trace.WriteLine(String.Format("KeyDown Code={0} Value={1}", e.KeyCode, e.KeyValue));
			DoMenuItemOnKey(e.KeyCode, e.Modifiers, appMode);
		}

		private void MainForm_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Only traces the character; commands are dispatched from KeyDown.
			System.Diagnostics.Trace.WriteLine(String.Format("KeyPressed Char={0}", e.KeyChar));
		}

		private void MainForm_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			System.Diagnostics.Trace.WriteLine(String.Format("KeyUp Code={0} Value={1}", e.KeyCode, e.KeyValue));
		}
		#endregion
			
	} // END CLASS DEFINITION	MainForm

} // END NAMESPACE linefrac
