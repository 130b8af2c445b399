/*
 * Turns left mouse clicks and mouse moves into editing actions, according to appMode and
 * mouseMoveState. A press in EditFractal does one of four things: it starts a rubber-band
 * selection, starts a drag of a point or of the whole fractal, bisects and drags a line, or adds a
 * snapped point. Each choice is recorded in mouseMoveState, and later moves dispatch on that
 * state. In EditMovie, moves hit-test the key frames to update the highlight, and a click selects
 * the highlighted frame.
 */
namespace linefrac
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Main window of the line fractal editor: mouse down and mouse move processing.
	/// </summary>
	internal partial class MainForm
	{
		#region Mouse Down & Move Processing
		/// <summary>MainForm_MouseDown() - Processes the Mouse Down Event.</summary>
		private void MainForm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The position is stored before the button check, so a right click also sets the point
			// that zoom works about. In the zoom test, a right press at (150,200) adds no point,
			// yet Shift+PgUp then zooms about (150,200).
			m_LastMouseDownPosition = new prPoint(e.X, e.Y);
			if ( e.Button != MouseButtons.Left )
				return;

			switch ( appMode )
			{
				case AppMode.EditFractal:
					// A new press is ignored while any drag state is still active.
					if ( mouseMoveState != MouseMoveState.Normal )
						break;
					// Ctrl starts a rubber band. Both corners are kept in screen coordinates,
					// because ControlPaint.DrawReversibleFrame draws in screen coordinates. The
					// band starts as an empty rectangle, with both corners at the press point.
					if ( (Control.ModifierKeys & Keys.Control) != 0 )
					{
						m_pDragStart = new Point(e.X, e.Y);
						Interop.ClientToScreen(Handle, ref m_pDragStart);
						m_pDragNow = m_pDragStart;
						mouseMoveState = MouseMoveState.DragSelection;
					}
					else if ( ffActive.HilitePointIndex != -1 )
					{
						// The fractal is cloned before any point moves, so the undo copy holds the
						// shape as it was before the drag.
						ffUndo = ffActive.Clone();
						iDragPoint = ffActive.HilitePointIndex;
						// Without Shift, only the highlighted point is dragged. With Shift on the
						// last point of a fractal with more than one point, the whole fractal is
						// transformed. With Shift on any other point, the whole fractal is moved.
						if ( (Control.ModifierKeys & Keys.Shift) == 0 )
							mouseMoveState = MouseMoveState.DragingPoint;
						else if ( iDragPoint == ffActive.LastIndex && ffActive.Count > 1 )
							mouseMoveState = MouseMoveState.TransformFractal;
						else
							mouseMoveState = MouseMoveState.DragingFractal;
					}
					else if ( ffActive.HiliteLineIndex != -1 )
					{
						// Clicking on a line inserts a point at its middle and then drags that
						// point. The point-command test drags from a line's midpoint at (350,150)
						// to (260,200) and ends up with four points.
						EditFractal_Bisect_Line_Click(sender, e);
						mouseMoveState = MouseMoveState.DragingPoint;
					}
					else
					{
						ffUndo = ffActive.Clone();
						int x = e.X, y = e.Y;
						// Snapping subtracts the remainder, so coordinates round down to the grid.
						// With a grid size of 10, a click at (257,204) gives (250,200), as the
						// grid test expects.
						if ( gridSize > 1 )
						{
							x -= (x % gridSize);
							y -= (y % gridSize);
						}
						ffActive.Add(new prFractalPoint(defaultColor, x, y, false));
						// ForceConvergence runs after every added point.
						ffActive.ForceConvergence();
						Invalidate();
					}
					break;

				case AppMode.EditMovie:
					if ( fm.HiliteKeyFrame != -1 )
					{
						// The area of the old current frame is invalidated before
						// SelectFrame_Click makes the highlighted frame current, so the old frame
						// gets redrawn.
						Invalidate(fm.EditViewRectangleArea(VisibleRectangle, fm.CurrentKeyFrame));
						SelectFrame_Click(sender, e);
					}
					break;

				// During building, playing or previewing, any left click returns to EditMovie.
				case AppMode.BuildMovie:
				case AppMode.PlayMovie:
				case AppMode.PreviewMovie:
					SetMode(AppMode.EditMovie);
					break;
			}
		}

		/// <summary>DragSelectionRectangle - The rubber band between m_pDragStart and m_pDragNow, in screen coordinates.</summary>
		private Rectangle DragSelectionRectangle
		{
			get
			{
				// The corners are reordered so that dragging up or to the left still gives a
				// positive size. For example, a start of (100,80) and a current point of (40,120)
				// give left 40, top 80, right 100 and bottom 120.
				return Rectangle.FromLTRB(Math.Min(m_pDragStart.X, m_pDragNow.X), Math.Min(m_pDragStart.Y, m_pDragNow.Y), Math.Max(m_pDragStart.X, m_pDragNow.X), Math.Max(m_pDragStart.Y, m_pDragNow.Y));
			}
		}

		/// <summary>MainForm_MouseMove() - Processes the Mouse Move Event.</summary>
		private void MainForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// CheckStatus is called on every move, in every mode.
			CheckStatus();
			switch ( appMode )
			{
				case AppMode.EditFractal:
					switch ( mouseMoveState )
					{
						case MouseMoveState.Normal:
							EditFractal_NormalMouseMove(e);
							break;
						case MouseMoveState.DragingPoint:
							MoveDragPoint(e.X, e.Y);
							break;
						case MouseMoveState.DragingFractal:
							MoveFractal(e.X, e.Y);
							break;
						case MouseMoveState.TransformFractal:
							TransformFractal(e.X, e.Y);
							break;
						case MouseMoveState.DragSelection:
							// Drawing the same reversible frame a second time erases it. The old
							// rectangle must therefore be drawn before m_pDragNow changes, and the
							// new one drawn after.
							ControlPaint.DrawReversibleFrame(DragSelectionRectangle, BackColor, FrameStyle.Dashed);
							m_pDragNow = new Point(e.X, e.Y);
							Interop.ClientToScreen(Handle, ref m_pDragNow);
							ControlPaint.DrawReversibleFrame(DragSelectionRectangle, BackColor, FrameStyle.Dashed);
							break;
					}
					break;

				case AppMode.EditMovie:
					// Both the old and the new highlighted frames are repainted, and only when the
					// hit-tested frame has changed.
					int iOldHilite = fm.HiliteKeyFrame;
					fm.HiliteKeyFrame = fm.KeyFrameIndexOfEditingFrameAt(e.X, e.Y, VisibleRectangle);
					if ( fm.HiliteKeyFrame != iOldHilite )
					{
						Invalidate(fm.EditViewRectangleArea(VisibleRectangle, iOldHilite));
						Invalidate(fm.EditViewRectangleArea(VisibleRectangle, fm.HiliteKeyFrame));
					}
					break;
			}
		}
		#endregion
	}
}
