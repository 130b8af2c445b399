namespace linefrac
{
	/// <summary>
	/// Summary description for MouseMoveState.
	/// </summary>
	internal enum MouseMoveState
	{
		/// <summary>
		/// Current drag or transform in progress under the mouse; Normal means none.
		/// </summary>
		Normal,
		DragingPoint,
		DragingFractal,
		TransformFractal,
		DragSelection,
	}
}
