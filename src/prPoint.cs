/*
 * Stores a point in rectangular (x, y) or polar (rho, theta) form and converts lazily: each setter
 * first brings its own form up to date, changes it, then marks the other form stale, and each
 * getter refreshes its form before reading. Offset works in rectangular form while Rotate and
 * Magnify work in polar form, so switching between them costs one conversion. Binary serialization
 * stores only x and y.
 */
using System;
using System.Runtime.Serialization;


namespace linefrac
{
	/// <summary>
	/// Summary description for prPoint.
	/// </summary>
	[Serializable()]
	public class prPoint : ISerializable
	{
	// maintains value in either rectangular or polar coordinates.  
	// recalculates when necessary.

		private float x;
		private float y;
		private float rho;
		private float theta;

		/// <summary>
		/// rNeedsCalc means x and y are stale and pNeedsCalc means rho and theta are; the two are
		/// never both set, because every change first refreshes the form it edits.
		/// </summary>
		private bool rNeedsCalc;
		private bool pNeedsCalc;

		public prPoint()
		{
			// Both forms describe the origin here, so neither needs recalculation.
			x = y = 0;
			rho = theta = 0;

			rNeedsCalc = pNeedsCalc = false;
		}

		public prPoint(int x, int y)
		{
			this.x = x;
			this.y = y;

			rNeedsCalc = false; pNeedsCalc = true;
		}

		public prPoint(float x, float y)
		{
			this.x = x;
			this.y = y;

			rNeedsCalc = false; pNeedsCalc = true;
		}

		private void CalcR()
		{	
			// Calculate Rectangular coordinates, x & y
			if ( rNeedsCalc ) {
				// From polar form, rho 5 and theta 0.927 give about (3, 4).
				x = (float) (rho*Math.Cos(theta));
				y = (float) (rho*Math.Sin(theta));
				rNeedsCalc = false;
			}
		}

		private void CalcP()
		{
			// Calculate Polar coordinates, rho & theta
			if ( pNeedsCalc ) {
				// (3, 4) gives rho 5 and theta about 0.927 radians; theta lies between -π and π.
				rho = prPoint.Distance(0, 0, x, y);
				theta = (float) Math.Atan2(y, x);
				// Atan2 yields NaN only when x or y is NaN, and theta is then reset to 0.
				if ( Double.IsNaN(theta ) ) theta = 0;
				pNeedsCalc = false;
			}
		}

		public static float Distance(float x1, float y1, float x2, float y2)
		{
			return (float) Math.Sqrt((x1-x2)*(x1-x2) + (y1-y2)*(y1-y2));
		}

		#region Public Methods
		public virtual float X { 
			set {
				// Refreshing first keeps y current when polar values were the last ones set.
				CalcR();
				x = value;
				pNeedsCalc = true;
			}
			get{
				CalcR();
				return x;
			}
		}
		public virtual int Xi { 
			set {
				CalcR();
				x = (int) value;
				pNeedsCalc = true;
			}
			get{
				CalcR();
				// Math.Round rounds halves to even, so 2.5 reads as 2 and 3.5 as 4.
				return (int) Math.Round(x);
			}
		}
		public virtual float Y { 
			set {
				CalcR();
				y = value;
				pNeedsCalc = true;
			}
			get{
				CalcR();
				return y;
			}
		}
		public virtual int Yi { 
			set {
				CalcR();
				y = (int) value;
				pNeedsCalc = true;
			}
			get{
				CalcR();
				return (int) Math.Round(y);
			}
 
		}
		public virtual float Rho { 
			set {
				CalcP();
				// Refreshing first keeps theta current when rectangular values were the last ones
				// set.
				rho = value;
				rNeedsCalc = true;
			}
			get{
				CalcP();
				return rho;
			}
		}
		public virtual float Theta { 
			set {
				CalcP();
				theta = value;
				rNeedsCalc = true;
			}
			get{
				CalcP();
				return theta;
			}
		}
		public virtual void Offset(float dx, float dy)
		{
			CalcR();
			x += dx; y += dy;
			pNeedsCalc = true;
		}
		public virtual void Rotate(float alpha)
		{
			// Adds alpha radians: rotating (3, 4) by π/2 gives about (-4, 3).
			CalcP();

			theta += alpha;
			rNeedsCalc = true;
		}
		public virtual void Magnify(float m)
		{
			CalcP();

			rho *= m;
			rNeedsCalc = true;
		}
		public virtual void Tranform(float m, float theta)
		{
			// Magnify scales rho and Rotate shifts theta, so their order does not change the
			// result.
			Magnify(m);
			Rotate(theta);
		}
		#endregion 

		#region ISerialization methods
		protected prPoint(SerializationInfo info, StreamingContext context)
		{
			x = info.GetSingle("x");
			y = info.GetSingle("y");
			// these are recalcuated as needed
			rNeedsCalc = false; 
			// Only x and y are restored, so polar values are derived on first use.
			pNeedsCalc = true;
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Going through the X and Y getters instead of the fields turns a pending polar change
			// into the stored rectangular values.
			info.AddValue("x", X);
			info.AddValue("y", Y);
		}
		#endregion ISerialization

		#region Utility Methods
		public prPoint Clone()
		{
			return new prPoint(this.X, this.Y);
		}

		public float DistanceFrom(float x, float y)
		{
			return prPoint.Distance(x, y, X, Y);
		}

		public float DistanceFrom(prPoint p)
		{
			return DistanceFrom(p.X, p.Y);
		}

		public bool Close(prPoint p)
		{
			// Rounded coordinates must differ by at most 1 on each axis: (10, 10) is close to (11,
			// 9) but not to (12, 10).
			return (Math.Abs(this.Xi - p.Xi) < 2 && Math.Abs(this.Yi - p.Yi) < 2);
		}

		public string Dump()
		{
			return String.Format("({0}, {1})", Xi, Yi);
		}
		#endregion
	}
}
