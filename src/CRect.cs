/*
 * Mutable edge-based rectangle that converts to and from System.Drawing.Rectangle; edges are
 * stored as given, never reordered or checked.
 */
using System.Drawing;

namespace linefrac
{
	public class CRect
	{
		public int Left;
		public int Right;
		public int Top;
		public int Bottom;

		public CRect(int l, int t, int r, int b)
		{	
			this.FromLTRB(l, t, r, b);	
		}
		public CRect(Rectangle rc)
		{
			this.FromRectangle(rc);
		}

		public void FromLTRB(int l, int t, int r, int b)
		{
			this.Left	= l;
			this.Right	= r;
			this.Top	= t;
			this.Bottom	= b;
		}
		public Rectangle ToRectangle()
		{
			// Width is Right minus Left: Left 2, Right 10 gives width 8.
			return Rectangle.FromLTRB(this.Left, this.Top, this.Right, this.Bottom);
		}
		public void FromRectangle(Rectangle rc)
		{
			this.Left	= rc.Left;
			this.Right	= rc.Right;
			this.Top	= rc.Top;
			this.Bottom	= rc.Bottom;
		}
	}
}
