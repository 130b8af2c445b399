/*
 * Adds an ARGB color to the point base, with helpers to average or approximately compare colors,
 * drawing routines that render a filled dot and an outline ring at the rounded coordinates, and
 * serialization that stores the four channels after the base coordinates. Clone, Equals and Close
 * combine the base position with the color.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace linefrac
{
	/// <summary>
	/// Summary description for prColorPoint.
	/// </summary>
	[Serializable()]
	public class prColorPoint : prPoint
	{
		protected Color color;
		///
		/// Ctor requires a color value
		///
		public prColorPoint(Color c)
		{
			// Uses the base's parameterless constructor, so the point sits at (0, 0).
			this.color = c;
		}

		public prColorPoint(Color c, float x, float y) : base(x, y)
		{
			this.color = c;
		}

		public static Color AvgColor(Color c1, Color c2)
		{
			// Each channel is averaged with integer division, which truncates: red 255 and 0 give
			// 127.
			return Color.FromArgb((byte) ((c1.A+c2.A)/2),
				(byte) ((c1.R+c2.R)/2), (byte) ((c1.G+c2.G)/2), (byte) ((c1.B+c2.B)/2));
		}

		public static bool CloseColors(Color c1, Color c2)
		{
			// Every channel must differ by less than 8: red 100 against 107 passes, against 108
			// fails.
			return (Math.Abs(c1.A - c2.A) < 8  &&Math.Abs(c1.R - c2.R) < 8 
				&& Math.Abs(c1.G - c2.G) < 8 && Math.Abs(c1.B - c2.B) < 8);
		}

		#region Public Methods
		public Color Color { 
			set {
				color = value;
			}
			get{
				return color;
			}
		}
		#endregion Accessors

		#region ISerialization methods
		protected prColorPoint(SerializationInfo si, StreamingContext context) :
			base(si, context)
		{
			// Reads back the four bytes written by GetObjectData under keys a, r, g, b; the base
			// constructor has already restored x and y.
			color = Color.FromArgb(si.GetByte("a"), si.GetByte("r"), si.GetByte("g"), si.GetByte("b"));
		}

		public override void GetObjectData(SerializationInfo si, StreamingContext context)
		{
			base.GetObjectData(si, context);
			si.AddValue("a", color.A);
			si.AddValue("r", color.R);
			si.AddValue("g", color.G);
			si.AddValue("b", color.B);
		}
		#endregion ISerialization
		#region Drawing Methods
		public void DrawPoint (Graphics g, float d)
		{
			SolidBrush sb = new SolidBrush(color);
			// The dot is centered on the rounded point with diameter d, so d = 6 at (10, 10) spans
			// 7 to 13 on each axis.
			g.FillEllipse(sb, Xi-d/2, Yi-d/2, d, d);
			sb.Dispose();
		}
		public void DrawCircle (Graphics g, float d, Color c)
		{
			SolidBrush sb = new SolidBrush(c);
			// The brush only serves to build the one-pixel pen; both are disposed after drawing.
			Pen p = new Pen(sb, 1);
			g.DrawEllipse(p,
				Xi-d/2, Yi-d/2, d, d);
			p.Dispose();
			sb.Dispose();
		}
		public void DrawCircledPoint (Graphics g, float d, Color c)
		{
			// The ring is drawn after the fill so it stays visible over the dot.
			DrawPoint(g, d);
			DrawCircle(g, d, c);
		}
		#endregion
		#region Utility Methods
		public prColorPoint Clone()
		{
			return new prColorPoint(this.Color, this.X, this.Y);
		}

		public bool Equals (prColorPoint cp)
		{
			// Compares rounded coordinates and packed ARGB, so (1.4, 2) and (0.6, 2) with the same
			// color are equal.
			return (this.Xi == cp.Xi && this.Yi == cp.Yi 
				&& this.Color.ToArgb()==cp.Color.ToArgb());
		}

		public string Dump()
		{
			return base.Dump() + String.Format("C=(A{0} R{1} G{2} ", Color.A, Color.R, Color.G)
				+ String.Format("B{0})", Color.B);
		}

		public bool Close(prColorPoint cp)
		{
			// Position must be within one pixel on each axis and every color channel within 7.
			return base.Close(cp) && prColorPoint.CloseColors(this.Color, cp.Color);
		}
		#endregion
	}
}
