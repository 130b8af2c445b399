/*
 * Declares the menu system of the line fractal editor as two lookup tables. aMenuData holds one
 * entry per eMenuItem, giving its modes, text, shortcut and conditions. aMenuGroup holds one entry
 * per eMenuGroup, listing the items and nested groups that make up each menu. Both arrays are
 * written by index, using the enum value, so the order of the assignment lines does not affect the
 * result. Groups refer to items and other groups only by enum value, so an item must have a row in
 * aMenuData to be usable from any group.
 */
namespace linefrac
{
	using System.Windows.Forms;

	/// <summary>
	/// Main window of the line fractal editor: the tables of menu items and menu groups.
	/// </summary>
	internal partial class MainForm
	{
		#region Menu Tables
		/// <summary>InitializeMenuItems() - Fills aMenuData with the modes, text, key, conditions, handler and help of each menu item.</summary>
		private void InitializeMenuItems()
		{
			// These short local aliases keep each table row on one line. AppMode values are
			// combined with | as a set of flags, so the first argument of a row lists every mode
			// in which that item is offered.
			const AppMode EF = AppMode.EditFractal;
			const AppMode DF = AppMode.DrawFractal;
			const AppMode EM = AppMode.EditMovie;
			const AppMode DK = AppMode.DrawAllKeyFrames;
			// Covers all three playback modes, so rows that use it apply in the same way while a
			// movie is being built, played or previewed.
			const AppMode Play = AppMode.BuildMovie | AppMode.PlayMovie | AppMode.PreviewMovie;
			// Covers every mode except FractalDemo. Full Screen and Show Intro use it, so they are
			// not offered while the intro tour is running.
			const AppMode NotDemo = AppMode.All & ~AppMode.FractalDemo;
			// Conditions are also combined as flags. This pair requires at least two points and no
			// drawing in progress. Center, Print, Save, Stretch To Fit and Add To Movie use it.
			const eCondition Points = eCondition.MoreThan1Point | eCondition.IsNotDrawingFractal;
			// Same as Points, but it needs only one point to exist. Every zoom and pan row uses
			// it.
			const eCondition AnyPoints = eCondition.AnyPointsExist | eCondition.IsNotDrawingFractal;
			const Keys None = Keys.None;

			// The arguments, in order, are: modes, menu text, shortcut text to display, modifier
			// key, key, conditions, click handler and help text. The displayed shortcut text is
			// separate from the modifier and key pair, so the two must be changed together. With a
			// grid size of 1 this item is absent from the Transform menu; the grid size test
			// checks this by getting null back.
			aMenuData[(int) eMenuItem.Align_To_Grid]					= new sMenuEntry(EF, "Align Points To Grid", "", None, None, eCondition.GridSizeIsNot1 | eCondition.AnyPointsExist, new System.EventHandler(XformFractalToGrid_Click), "Moves every point to the nearest grid point");
			aMenuData[(int) eMenuItem.Center_Fractal]					= new sMenuEntry(EF | DF, "Center Fractal", "", None, None, Points, new System.EventHandler(Center_Fractal_Click), "Centers the fractal in the window");
			// Close_Menu and Separator are the only rows here with a null handler.
			aMenuData[(int) eMenuItem.Close_Menu]						= new sMenuEntry(AppMode.All, "Close Menu", "", None, None, eCondition.None, null, "Closes this menu");
			aMenuData[(int) eMenuItem.Detail_Coarse]					= new sMenuEntry(EF | DF | EM | DK, "Coarse", "", None, None, eCondition.IsNotDrawingFractal, new System.EventHandler(Coarse_RenderingFineness_Click), "Draws fractals coarse and fast");
			aMenuData[(int) eMenuItem.Detail_Fine]						= new sMenuEntry(EF | DF | EM | DK, "Fine", "", None, None, eCondition.IsNotDrawingFractal, new System.EventHandler(Fine_RenderingFineness_Click), "Draws fractals fine and slow");
			aMenuData[(int) eMenuItem.Detail_Medium]					= new sMenuEntry(EF | DF | EM | DK, "Medium", "", None, None, eCondition.IsNotDrawingFractal, new System.EventHandler(Medium_RenderingFineness_Click), "Draws fractals in medium detail");
			// Alt is the modifier and F4 is the key, which together match the displayed text
			// "Alt+F4".
			aMenuData[(int) eMenuItem.Exit_Program]						= new sMenuEntry(AppMode.All, "Exit", "Alt+F4", Keys.Alt, Keys.F4, eCondition.None, new System.EventHandler(Exit_Click), "Closes the program");
			// The two horizontal flips share FlipFractalHorizontally_Click, and the two vertical
			// flips share FlipFractalVertically_Click. Within each pair, only the text and the
			// LineHilighted or PointHilighted condition differ.
			aMenuData[(int) eMenuItem.Flip_Horz_Line]					= new sMenuEntry(EF, "Flip Horizontally About This Line", "", None, None, eCondition.LineHilighted, new System.EventHandler(FlipFractalHorizontally_Click), "Mirrors the fractal left to right about the center of the highlighted line");
			aMenuData[(int) eMenuItem.Flip_Horz_Point]					= new sMenuEntry(EF, "Flip Horizontally About This Point", "", None, None, eCondition.PointHilighted, new System.EventHandler(FlipFractalHorizontally_Click), "Mirrors the fractal left to right about the highlighted point");
			aMenuData[(int) eMenuItem.Flip_Vert_Line]					= new sMenuEntry(EF, "Flip Vertically About This Line", "", None, None, eCondition.LineHilighted, new System.EventHandler(FlipFractalVertically_Click), "Mirrors the fractal top to bottom about the center of the highlighted line");
			aMenuData[(int) eMenuItem.Flip_Vert_Point]					= new sMenuEntry(EF, "Flip Vertically About This Point", "", None, None, eCondition.PointHilighted, new System.EventHandler(FlipFractalVertically_Click), "Mirrors the fractal top to bottom about the highlighted point");
			// F11 works with no modifier key.
			aMenuData[(int) eMenuItem.FullScreen]						= new sMenuEntry(NotDemo, "Full Screen", "F11", None, Keys.F11, eCondition.None, new System.EventHandler(FullScreen_Click), "Switches full screen on and off");
			// New and Open need only that no drawing is in progress. Save, two rows below, uses
			// Points, so it is not offered for a fractal with fewer than two points.
			aMenuData[(int) eMenuItem.New_Fractal]						= new sMenuEntry(EF | DF | EM, "New", "Ctrl+N", Keys.Control, Keys.N, eCondition.IsNotDrawingFractal, new System.EventHandler(Fractal_New_Click), "Clears the fractal and the movie");
			aMenuData[(int) eMenuItem.Open_Fractal]						= new sMenuEntry(EF | DF | EM, "Open...", "Ctrl+O", Keys.Control, Keys.O, eCondition.IsNotDrawingFractal, new System.EventHandler(Fractal_Load_Click), "Opens a .lf.gif file");
			aMenuData[(int) eMenuItem.Print_Fractal]					= new sMenuEntry(EF | DF, "Print Fractal...", "Ctrl+P", Keys.Control, Keys.P, Points, new System.EventHandler(Print_Fractal_Click), "Prints the fractal fitted to the page");
			aMenuData[(int) eMenuItem.Save_Fractal]						= new sMenuEntry(EF | DF | EM, "Save...", "Ctrl+S", Keys.Control, Keys.S, Points, new System.EventHandler(Fractal_Save_Click), "Saves the fractal and the movie as a .lf.gif file");
			// The {0} placeholder shows the current grid size. The grid size test first chooses
			// "Set Grid Size (1)..." and afterwards finds "Set Grid Size (10)...".
			aMenuData[(int) eMenuItem.Set_Grid_Size]					= new sMenuEntry(EF, "Set Grid Size ({0})...", "", None, None, eCondition.None, new System.EventHandler(SetGrid_Click), "Sets the grid that new and moved points snap to");
			aMenuData[(int) eMenuItem.Show_Intro]						= new sMenuEntry(NotDemo, "Show Intro", "F1", None, Keys.F1, eCondition.IsNotDrawingFractal, new System.EventHandler(Demo_Click), "Starts the intro tour");
			aMenuData[(int) eMenuItem.StretchToFit_Fractal]				= new sMenuEntry(EF | DF, "Stretch To Fit Window", "", None, None, Points, new System.EventHandler(XformFractalToFit_Click), "Scales the fractal to fill the window");
			// This text carries a {0} placeholder, like the grid size row. The Insert key adds the
			// fractal to the movie.
			aMenuData[(int) eMenuItem.Add_Fractal_To_Movie_Frame]		= new sMenuEntry(EF | DF, "Add Fractal To Movie As Frame {0}", "Ins", None, Keys.Insert, Points, new System.EventHandler(AddFractal_To_Movie_Click), "Adds the fractal to the end of the movie as a key frame");
			aMenuData[(int) eMenuItem.Bisect_Line]						= new sMenuEntry(EF, "Bisect Line", "", None, None, eCondition.LineHilighted, new System.EventHandler(EditFractal_Bisect_Line_Click), "Adds a point halfway along the highlighted line");
			aMenuData[(int) eMenuItem.Change_Background_Color]			= new sMenuEntry(EF | DF, "Change Background Color...", "", None, None, eCondition.IsNotDrawingFractal, new System.EventHandler(EditFractal_Change_Background_Color_Click), "Sets the background color of the fractal");
			aMenuData[(int) eMenuItem.Change_Line_Color]				= new sMenuEntry(EF, "Change Line Color...", "", None, None, eCondition.LineHilighted, new System.EventHandler(EditFractal_Line_Color_Click), "Sets the color of the highlighted line");
			// The grid test reads this item's Checked state, which is true after the highlighted
			// line is made no-draw.
			aMenuData[(int) eMenuItem.Change_Line_Draw_State]			= new sMenuEntry(EF, "No-Draw Line", "", None, None, eCondition.LineHilighted, new System.EventHandler(EditFractal_Line_Transparent_Click), "Switches whether the highlighted line is drawn");
			aMenuData[(int) eMenuItem.Change_Line_Opacity]				= new sMenuEntry(EF, "Change Line Opacity...", "", None, None, eCondition.LineHilighted, new System.EventHandler(EditFractal_Line_Opacity_Click), "Sets the opacity of the highlighted line");
			aMenuData[(int) eMenuItem.Change_Selection_Color]			= new sMenuEntry(EF, "Change Color...", "", None, None, eCondition.LinesSelected, new System.EventHandler(EditFractal_Lines_Color_Click), "Sets the color of the selected lines");
			// This row requires LineHilighted as well as LinesSelected. The other selection rows
			// need only LinesSelected.
			aMenuData[(int) eMenuItem.Change_Selection_Draw_State]		= new sMenuEntry(EF, "No-Draw Lines", "", None, None, eCondition.LinesSelected | eCondition.LineHilighted, new System.EventHandler(EditFractal_Lines_Transparent_Click), "Switches whether the selected lines are drawn");
			aMenuData[(int) eMenuItem.Change_Selection_Opacity]			= new sMenuEntry(EF, "Change Opacity...", "", None, None, eCondition.LinesSelected, new System.EventHandler(EditFractal_Lines_Opacity_Click), "Sets the opacity of the selected lines");
			aMenuData[(int) eMenuItem.Clear_Selection]					= new sMenuEntry(EF, "Clear Selection", "", None, None, eCondition.LinesSelected, new System.EventHandler(EditFractal_Clear_Selection_Click), "Unselects all lines");
			// Delete is bound here for EditMovie and again for Delete_Point in EditFractal. The
			// two rows have different mode sets.
			aMenuData[(int) eMenuItem.Delete_Frame]						= new sMenuEntry(EM, "Delete Frame {0}", "Del", None, Keys.Delete, eCondition.HasHilitedKeyFrame, new System.EventHandler(DeleteFrame_Click), "Deletes the highlighted key frame");
			// MouseStateNormal keeps point deletion from being offered while a drag or rubber band
			// is in progress.
			aMenuData[(int) eMenuItem.Delete_Point]						= new sMenuEntry(EF, "Delete Point", "Del", None, Keys.Delete, eCondition.PointHilighted | eCondition.MouseStateNormal, new System.EventHandler(EditFractal_Delete_Point_Click), "Deletes the highlighted point");
			aMenuData[(int) eMenuItem.Draw_Fractal]						= new sMenuEntry(EF, "Draw Fractal", "F5", None, Keys.F5, eCondition.AnyPointsExist | eCondition.MouseStateNormal, new System.EventHandler(EditFractal_DrawFractal_Click), "Draws the whole fractal");
			// Escape is also bound to Exit_Demo. That row is offered only in FractalDemo, and
			// FractalDemo is not among the modes listed here.
			aMenuData[(int) eMenuItem.Edit_Fractal]						= new sMenuEntry(DF | EM | DK | Play, "Edit Fractal", "Esc", None, Keys.Escape, eCondition.None, new System.EventHandler(DrawFractal_EditFractal_Click), "Goes back to editing the fractal");
			aMenuData[(int) eMenuItem.Edit_Frame]						= new sMenuEntry(EM, "Edit Frame {0}", "Enter", None, Keys.Enter, eCondition.HasHilitedKeyFrame, new System.EventHandler(EditSelectedMovieFrame_Click), "Edits a copy of the highlighted key frame");
			aMenuData[(int) eMenuItem.Exit_Demo]						= new sMenuEntry(AppMode.FractalDemo, "Exit Intro", "Esc", None, Keys.Escape, eCondition.None, new System.EventHandler(btnStopDemo_Click), "Leaves the intro tour");
			// Build, Preview and Base Line Preview all require MoreThan1Frame, meaning at least
			// two key frames.
			aMenuData[(int) eMenuItem.Movie_Build]						= new sMenuEntry(EM, "Build And Play Movie", "F8", None, Keys.F8, eCondition.MoreThan1Frame, new System.EventHandler(BuildAndShowMovie_Click), "Builds the frames between the key frames and plays the movie");
			aMenuData[(int) eMenuItem.Movie_Center]						= new sMenuEntry(EM, "Center Movie", "", None, None, eCondition.None, new System.EventHandler(CenterMovie_Click), "Centers all key frames together in the window");
			aMenuData[(int) eMenuItem.Movie_Draw_Key_Frames]			= new sMenuEntry(EM, "Draw All Key Frames", "", None, None, eCondition.None, new System.EventHandler(DrawAllKeyFrames_Click), "Draws all key frames over each other");
			aMenuData[(int) eMenuItem.Movie_Edit]						= new sMenuEntry(EF | DF | DK | Play, "Edit Movie", "F7", None, Keys.F7, eCondition.IsNotDrawingFractal | eCondition.MouseStateNormal, new System.EventHandler(EditMovie_Click), "Shows the key frames of the movie");
			// Oemplus and OemMinus are the main keyboard's plus and minus keys. The two speed
			// conditions stop these items at the fastest and slowest play speeds.
			aMenuData[(int) eMenuItem.Movie_Play_Faster]				= new sMenuEntry(Play, "Play Faster", "+", None, Keys.Oemplus, eCondition.MoviePlaySpeedIsNotFastest, new System.EventHandler(PlayMovie_Faster_Click), "Halves the delay between frames");
			aMenuData[(int) eMenuItem.Movie_Play_Slower]				= new sMenuEntry(Play, "Play Slower", "-", None, Keys.OemMinus, eCondition.MoviePlaySpeedIsNotSlowest, new System.EventHandler(PlayMovie_Slower_Click), "Doubles the delay between frames");
			aMenuData[(int) eMenuItem.Movie_Print_Key_Frames]			= new sMenuEntry(EM | DK, "Print All Key Frames...", "", None, None, eCondition.None, new System.EventHandler(PrintAllKeyFrames_Click), "Prints all key frames together on one page");
			aMenuData[(int) eMenuItem.Next_Demo_Page]					= new sMenuEntry(AppMode.FractalDemo, "Next Page", "Space", None, Keys.Space, eCondition.None, new System.EventHandler(btnNext_Click), "Shows the next page of the intro tour");
			aMenuData[(int) eMenuItem.Preview_While_Editing_Fractal]	= new sMenuEntry(EF, "Preview While Editing", "", None, None, eCondition.None, new System.EventHandler(EditFractal_Preview_While_Editing_Click), "Switches the rough preview of the fractal behind the lines");
			// Invert Selection needs only MoreThan1Point, that is at least one line. This lets it
			// select lines when nothing is selected yet.
			aMenuData[(int) eMenuItem.Toggle_All_Selection]				= new sMenuEntry(EF, "Invert Selection", "", None, None, eCondition.MoreThan1Point, new System.EventHandler(EditFractal_ToggleAllSelection_Click), "Selects the unselected lines and unselects the selected ones");
			// A frame is offered for selection only when it is highlighted and is not already the
			// current frame. Swap, below, also needs a current frame to swap with.
			aMenuData[(int) eMenuItem.Select_Movie_Frame]				= new sMenuEntry(EM, "Select Frame {0}", "", None, None, eCondition.HasHilitedKeyFrame | eCondition.HilitedKeyFrameIsNotCurrent, new System.EventHandler(SelectFrame_Click), "Makes the highlighted key frame the current one");
			// F9 is shared with ShowMovie_Preview. The Shift modifier tells the base line preview
			// apart.
			aMenuData[(int) eMenuItem.ShowMovie_Baseline]				= new sMenuEntry(EM, "Preview Movie Base Lines", "Shift+F9", Keys.Shift, Keys.F9, eCondition.MoreThan1Frame, new System.EventHandler(PreviewMovieBaseLine_Click), "Plays only the lines of the movie frames");
			aMenuData[(int) eMenuItem.ShowMovie_Preview]				= new sMenuEntry(EM, "Preview Movie", "F9", None, Keys.F9, eCondition.MoreThan1Frame, new System.EventHandler(PreviewMovie_Click), "Plays a rough preview of the movie");
			aMenuData[(int) eMenuItem.Swap_Movie_Frames]				= new sMenuEntry(EM, "Swap Frame {0} With Frame {1}", "", None, None, eCondition.HasHilitedKeyFrame | eCondition.HasCurrentKeyFrame | eCondition.HilitedKeyFrameIsNotCurrent, new System.EventHandler(SwapFrames_Click), "Swaps the highlighted and the current key frames");
			aMenuData[(int) eMenuItem.Toggle_Line_Selection]			= new sMenuEntry(EF, "Select Line", "", None, None, eCondition.LineHilighted, new System.EventHandler(EditFractal_Select_Line_Click), "Selects or unselects the highlighted line");
			aMenuData[(int) eMenuItem.Transform_Movie_BestFit]			= new sMenuEntry(EM | DK, "Stretch Movie To Fit Window", "", None, None, eCondition.None, new System.EventHandler(XformMovieToFit_Click), "Scales all key frames together to fill the window");
			aMenuData[(int) eMenuItem.View_Frame]						= new sMenuEntry(EM, "View Frame {0}", "", None, None, eCondition.HasHilitedKeyFrame, new System.EventHandler(ViewSelectedMovieFrame_Click), "Draws the highlighted key frame");
			// This row combines HasCurrentKeyFrame with the Points set, so three flags must hold.
			aMenuData[(int) eMenuItem.Write_Fractal_Over_Movie_Frame]	= new sMenuEntry(EF | DF, "Write Fractal Over Movie Frame {0}", "", None, None, eCondition.HasCurrentKeyFrame | Points, new System.EventHandler(WriteFractalToMovie_Click), "Replaces the current key frame with the fractal");
			// Each zoom direction has two rows: the plain key zooms by 10% and Shift with the same
			// key zooms by 50%. In the zoom test, Shift+PgUp about a click at (150,200) moves
			// point (50,200) to (-50,200), which doubles its distance from the click.
			aMenuData[(int) eMenuItem.Zoom_In_10_Percent]				= new sMenuEntry(EF | DF, "Zoom In 10%", "PgUp", None, Keys.PageUp, AnyPoints, new System.EventHandler(ZoomIn10_Click), "Enlarges the fractal about the last clicked point");
			aMenuData[(int) eMenuItem.Zoom_In_50_Percent]				= new sMenuEntry(EF | DF, "Zoom In 50%", "Shift+PgUp", Keys.Shift, Keys.PageUp, AnyPoints, new System.EventHandler(ZoomIn50_Click), "Doubles the fractal about the last clicked point");
			aMenuData[(int) eMenuItem.Zoom_Out_10_Percent]				= new sMenuEntry(EF | DF, "Zoom Out 10%", "PgDn", None, Keys.PageDown, AnyPoints, new System.EventHandler(ZoomOut10_Click), "Shrinks the fractal about the last clicked point");
			aMenuData[(int) eMenuItem.Zoom_Out_50_Percent]				= new sMenuEntry(EF | DF, "Zoom Out 50%", "Shift+PgDn", Keys.Shift, Keys.PageDown, AnyPoints, new System.EventHandler(ZoomOut50_Click), "Halves the fractal about the last clicked point");
			// The pan rows pair each arrow key with its Shift variant in the same way as zoom. The
			// plain arrow moves by a tenth of the window and Shift moves by half.
			aMenuData[(int) eMenuItem.Pan_Left_50_Percent]				= new sMenuEntry(EF | DF, "Pan Left 50%", "Shift+Left", Keys.Shift, Keys.Left, AnyPoints, new System.EventHandler(PanLeft50_Click), "Slides the view left by half the window");
			aMenuData[(int) eMenuItem.Pan_Left_10_Percent]				= new sMenuEntry(EF | DF, "Pan Left 10%", "Left", None, Keys.Left, AnyPoints, new System.EventHandler(PanLeft10_Click), "Slides the view left by a tenth of the window");
			aMenuData[(int) eMenuItem.Pan_Right_50_Percent]				= new sMenuEntry(EF | DF, "Pan Right 50%", "Shift+Right", Keys.Shift, Keys.Right, AnyPoints, new System.EventHandler(PanRight50_Click), "Slides the view right by half the window");
			aMenuData[(int) eMenuItem.Pan_Right_10_Percent]				= new sMenuEntry(EF | DF, "Pan Right 10%", "Right", None, Keys.Right, AnyPoints, new System.EventHandler(PanRight10_Click), "Slides the view right by a tenth of the window");
			aMenuData[(int) eMenuItem.Pan_Up_50_Percent]				= new sMenuEntry(EF | DF, "Pan Up 50%", "Shift+Up", Keys.Shift, Keys.Up, AnyPoints, new System.EventHandler(PanUp50_Click), "Slides the view up by half the window");
			aMenuData[(int) eMenuItem.Pan_Up_10_Percent]				= new sMenuEntry(EF | DF, "Pan Up 10%", "Up", None, Keys.Up, AnyPoints, new System.EventHandler(PanUp10_Click), "Slides the view up by a tenth of the window");
			aMenuData[(int) eMenuItem.Pan_Down_50_Percent]				= new sMenuEntry(EF | DF, "Pan Down 50%", "Shift+Down", Keys.Shift, Keys.Down, AnyPoints, new System.EventHandler(PanDown50_Click), "Slides the view down by half the window");
			aMenuData[(int) eMenuItem.Pan_Down_10_Percent]				= new sMenuEntry(EF | DF, "Pan Down 10%", "Down", None, Keys.Down, AnyPoints, new System.EventHandler(PanDown10_Click), "Slides the view down by a tenth of the window");
			// Undo is offered in EditFractal, DrawFractal and EditMovie. It also requires an undo
			// copy, a normal mouse state and no drawing in progress.
			aMenuData[(int) eMenuItem.Undo_Fractal]						= new sMenuEntry(EF | DF | EM, "Undo", "Ctrl+Z", Keys.Control, Keys.Z, eCondition.CanUndoFractal | eCondition.MouseStateNormal | eCondition.IsNotDrawingFractal, new System.EventHandler(Fractal_Undo_Click), "Restores the fractal as it was before the last change");
			aMenuData[(int) eMenuItem.Help_KeyBindings]					= new sMenuEntry(AppMode.All, "Save Key Bindings...", "", None, None, eCondition.IsNotDrawingFractal, new System.EventHandler(SaveKeyBindings_Click), "Saves all menu items and their keys as a .csv file");
			aMenuData[(int) eMenuItem.Separator]						= new sMenuEntry(AppMode.All, "-", "", None, None, eCondition.None, null, "A line between menu items");
		}

		/// <summary>InitializeMenuGroups() - Fills aMenuGroup with the items and subgroups of each menu group.</summary>
		private void InitializeMenuGroups()
		{
			// The root menu has an empty title and mixes items with nested groups. Because items
			// from every mode appear side by side, each entry's own modes and conditions decide
			// what is present. For example, the tests find Clear Selection absent once nothing is
			// selected.
			aMenuGroup[(int) eMenuGroup.Root] = new sMenuGroup(AppMode.All, eCondition.None, "", new sMenuItemOrGroup[] {
				new sMenuItemOrGroup(eMenuItem.Next_Demo_Page),
				new sMenuItemOrGroup(eMenuItem.Exit_Demo),
				new sMenuItemOrGroup(eMenuItem.Draw_Fractal),
				new sMenuItemOrGroup(eMenuItem.Edit_Fractal),
				new sMenuItemOrGroup(eMenuItem.Undo_Fractal),
				new sMenuItemOrGroup(eMenuItem.Delete_Point),
				new sMenuItemOrGroup(eMenuGroup.Line_Edit),
				new sMenuItemOrGroup(eMenuGroup.Selected_Lines_Edit),
				new sMenuItemOrGroup(eMenuGroup.Fractal_Transform),
				new sMenuItemOrGroup(eMenuItem.Add_Fractal_To_Movie_Frame),
				new sMenuItemOrGroup(eMenuItem.Write_Fractal_Over_Movie_Frame),
				new sMenuItemOrGroup(eMenuItem.Movie_Edit),
				new sMenuItemOrGroup(eMenuItem.Select_Movie_Frame),
				new sMenuItemOrGroup(eMenuItem.Swap_Movie_Frames),
				new sMenuItemOrGroup(eMenuItem.Edit_Frame),
				new sMenuItemOrGroup(eMenuItem.View_Frame),
				new sMenuItemOrGroup(eMenuItem.Delete_Frame),
				new sMenuItemOrGroup(eMenuItem.Movie_Center),
				new sMenuItemOrGroup(eMenuItem.Transform_Movie_BestFit),
				new sMenuItemOrGroup(eMenuItem.Movie_Draw_Key_Frames),
				new sMenuItemOrGroup(eMenuItem.Movie_Build),
				new sMenuItemOrGroup(eMenuItem.ShowMovie_Preview),
				new sMenuItemOrGroup(eMenuItem.ShowMovie_Baseline),
				new sMenuItemOrGroup(eMenuItem.Movie_Play_Faster),
				new sMenuItemOrGroup(eMenuItem.Movie_Play_Slower),
				new sMenuItemOrGroup(eMenuGroup.File),
				new sMenuItemOrGroup(eMenuGroup.Options),
				new sMenuItemOrGroup(eMenuGroup.Help),
				new sMenuItemOrGroup(eMenuItem.Separator),
				new sMenuItemOrGroup(eMenuItem.Close_Menu) });
			// The File group is open in all modes, but each of its items keeps its own, narrower
			// set of modes.
			aMenuGroup[(int) eMenuGroup.File] = new sMenuGroup(AppMode.All, eCondition.None, "File", new sMenuItemOrGroup[] {
				new sMenuItemOrGroup(eMenuItem.New_Fractal),
				new sMenuItemOrGroup(eMenuItem.Open_Fractal),
				new sMenuItemOrGroup(eMenuItem.Save_Fractal),
				new sMenuItemOrGroup(eMenuItem.Print_Fractal),
				new sMenuItemOrGroup(eMenuItem.Movie_Print_Key_Frames),
				new sMenuItemOrGroup(eMenuItem.Exit_Program) });
			// The group itself requires LineHilighted, which is the same condition that each of
			// its five items carries.
			aMenuGroup[(int) eMenuGroup.Line_Edit] = new sMenuGroup(AppMode.EditFractal, eCondition.LineHilighted, "Line", new sMenuItemOrGroup[] {
				new sMenuItemOrGroup(eMenuItem.Bisect_Line),
				new sMenuItemOrGroup(eMenuItem.Change_Line_Color),
				new sMenuItemOrGroup(eMenuItem.Change_Line_Opacity),
				new sMenuItemOrGroup(eMenuItem.Change_Line_Draw_State),
				new sMenuItemOrGroup(eMenuItem.Toggle_Line_Selection) });
			// Unlike Line_Edit, this group has no condition. It therefore stays reachable when
			// nothing is selected, so Invert Selection can be chosen; the selection test does
			// exactly this.
			aMenuGroup[(int) eMenuGroup.Selected_Lines_Edit] = new sMenuGroup(AppMode.EditFractal, eCondition.None, "Selected Lines", new sMenuItemOrGroup[] {
				new sMenuItemOrGroup(eMenuItem.Change_Selection_Color),
				new sMenuItemOrGroup(eMenuItem.Change_Selection_Opacity),
				new sMenuItemOrGroup(eMenuItem.Change_Selection_Draw_State),
				new sMenuItemOrGroup(eMenuItem.Clear_Selection),
				new sMenuItemOrGroup(eMenuItem.Toggle_All_Selection) });
			// Pan is nested in this group, so the pan items are reached by the path Transform,
			// Pan, as in the zoom and pan test.
			aMenuGroup[(int) eMenuGroup.Fractal_Transform] = new sMenuGroup(AppMode.EditFractal | AppMode.DrawFractal, eCondition.None, "Transform", new sMenuItemOrGroup[] {
				new sMenuItemOrGroup(eMenuItem.Center_Fractal),
				new sMenuItemOrGroup(eMenuItem.StretchToFit_Fractal),
				new sMenuItemOrGroup(eMenuItem.Align_To_Grid),
				new sMenuItemOrGroup(eMenuItem.Zoom_In_10_Percent),
				new sMenuItemOrGroup(eMenuItem.Zoom_In_50_Percent),
				new sMenuItemOrGroup(eMenuItem.Zoom_Out_10_Percent),
				new sMenuItemOrGroup(eMenuItem.Zoom_Out_50_Percent),
				new sMenuItemOrGroup(eMenuItem.Flip_Horz_Line),
				new sMenuItemOrGroup(eMenuItem.Flip_Vert_Line),
				new sMenuItemOrGroup(eMenuItem.Flip_Horz_Point),
				new sMenuItemOrGroup(eMenuItem.Flip_Vert_Point),
				new sMenuItemOrGroup(eMenuGroup.Pan) });
			// The group's modes match those of every pan item.
			aMenuGroup[(int) eMenuGroup.Pan] = new sMenuGroup(AppMode.EditFractal | AppMode.DrawFractal, eCondition.None, "Pan", new sMenuItemOrGroup[] {
				new sMenuItemOrGroup(eMenuItem.Pan_Left_10_Percent),
				new sMenuItemOrGroup(eMenuItem.Pan_Left_50_Percent),
				new sMenuItemOrGroup(eMenuItem.Pan_Right_10_Percent),
				new sMenuItemOrGroup(eMenuItem.Pan_Right_50_Percent),
				new sMenuItemOrGroup(eMenuItem.Pan_Up_10_Percent),
				new sMenuItemOrGroup(eMenuItem.Pan_Up_50_Percent),
				new sMenuItemOrGroup(eMenuItem.Pan_Down_10_Percent),
				new sMenuItemOrGroup(eMenuItem.Pan_Down_50_Percent) });
			// Details is nested here, giving the path Options, Detail, Fine that the drawing test
			// uses.
			aMenuGroup[(int) eMenuGroup.Options] = new sMenuGroup(AppMode.All, eCondition.None, "Options", new sMenuItemOrGroup[] {
				new sMenuItemOrGroup(eMenuItem.Set_Grid_Size),
				new sMenuItemOrGroup(eMenuItem.Preview_While_Editing_Fractal),
				new sMenuItemOrGroup(eMenuItem.Change_Background_Color),
				new sMenuItemOrGroup(eMenuItem.FullScreen),
				new sMenuItemOrGroup(eMenuGroup.Details) });
			// The group's modes are the same four modes carried by each of the three detail items.
			aMenuGroup[(int) eMenuGroup.Details] = new sMenuGroup(AppMode.EditFractal | AppMode.DrawFractal | AppMode.EditMovie | AppMode.DrawAllKeyFrames, eCondition.None, "Detail", new sMenuItemOrGroup[] {
				new sMenuItemOrGroup(eMenuItem.Detail_Fine),
				new sMenuItemOrGroup(eMenuItem.Detail_Medium),
				new sMenuItemOrGroup(eMenuItem.Detail_Coarse) });
			// Show Intro and Save Key Bindings form the Help group.
			aMenuGroup[(int) eMenuGroup.Help] = new sMenuGroup(AppMode.All, eCondition.None, "Help", new sMenuItemOrGroup[] {
				new sMenuItemOrGroup(eMenuItem.Show_Intro),
				new sMenuItemOrGroup(eMenuItem.Help_KeyBindings) });
		}
		#endregion
	}
}
