/*
 * Extends a colored point with a transparency flag and a selection flag, and adds bisection that
 * makes a midpoint with averaged color. Transparency joins binary serialization under key "t" and
 * the XML form, where XmlSerialize writes an element with version, transparency and coordinate
 * attributes plus a Color child, and XmlDeserialize rebuilds a point from that layout.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Xml;


namespace linefrac
{
	/// <summary>
	/// Summary description for prFractalPoint.
	/// </summary>
	[Serializable()]
	public class prFractalPoint : prColorPoint
	{
		#region fields
		private bool transparent;
		/// <summary>
		/// Not serialized, not copied by Clone and not written to XML, so a rebuilt or cloned point
		/// starts unselected.
		/// </summary>
		private bool m_selected;
		#endregion fields

		#region Properties

		public bool Transparent
		{
			get { return transparent; }
			set { transparent = value; }
		}

		public bool Selected
		{
			get { return m_selected; }
			set { m_selected = value; }
		}

		/// <summary>
		/// Only the setter is overridden and forwards to prPoint; the getter is inherited
		/// unchanged.
		/// </summary>
		public override float X
		{
			set {
				base.X = value;
			}
		}

		#endregion Properties

		#region ISerialization methods
		protected prFractalPoint(SerializationInfo si, StreamingContext context) :
			base(si, context)
		{
			transparent = si.GetBoolean("t");
		}

		public override void GetObjectData(SerializationInfo si, StreamingContext context)
		{
			base.GetObjectData(si, context);
			si.AddValue("t", transparent);
		}
		#endregion ISerialization

		public prFractalPoint(Color c, float x, float y, bool Transparent)
			: base (c, x, y)
		{
			this.transparent = Transparent;
		}

		/// <summary>
		/// The int coordinates are widened to float for the base constructor.
		/// </summary>
		public prFractalPoint(Color c, int x, int y, bool Transparent)
			: base (c, x, y)
		{
			this.transparent = Transparent;
		}

		#region Utility Methods ---------------------------------------------
		public prFractalPoint Clone()
		{
			// Clone is declared without override, so which Clone runs depends on the static type
			// of the reference.
			return new prFractalPoint(this.Color, this.X, this.Y, this.transparent);
		}

		public prFractalPoint Bisect(prFractalPoint fp)
		{
			// Equals here is prColorPoint's, matching rounded position and color; such points have
			// no distinct midpoint, so null is returned.
			if ( Equals(fp) ) return null;

			prFractalPoint np = Clone();

			// The midpoint uses integer division of rounded coordinates: (1, 1) and (4, 4) give
			// (2, 2). Transparency comes from this point through Clone.
			np.Xi = (this.Xi + fp.Xi)/2;
			np.Yi = (this.Yi + fp.Yi)/2;
			np.Color = prColorPoint.AvgColor(this.Color, fp.Color);
			return np;
		}

		public bool Close(prFractalPoint fp)
		{
			// Points with different transparency are never close, whatever their position and
			// color.
			return Transparent == fp.Transparent && base.Close(fp);
		}


		public string Dump()
		{
			if ( Transparent ) return base.Dump() + "NoDraw";
			else return base.Dump();
		}

		#endregion Utility Methods ------------------------------------------
		#region Xml Methods

		// Xml File only
		public void XmlSerialize(string elemName, ref FractalXmlWriter fxw)
		{
			fxw.m_xmlTextWriter.WriteStartElement(elemName);
			fxw.m_xmlTextWriter.WriteAttributeString("Version", "1");
			fxw.m_xmlTextWriter.WriteAttributeString("IsTransparent", transparent.ToString());
			fxw.m_xmlTextWriter.WriteAttributeString("X", X.ToString());
			fxw.m_xmlTextWriter.WriteAttributeString("Y", Y.ToString());

			fxw.WriteColorElement("Color", this.color);

			fxw.m_xmlTextWriter.WriteEndElement();
		}

		// Xml FIle only
		public static prFractalPoint XmlDeserialize(XmlNode node)
		{
			string sVersion = node.Attributes["Version"].Value;
			// Only version "1" is understood; any other value returns null rather than throwing,
			// while a missing Version attribute throws.
			if ( sVersion != "1" ) return null;

			// The Color child is decoded by FractalXmlReader.ReadColor, pairing with
			// WriteColorElement in XmlSerialize.
			XmlNode ndeColor = node.SelectSingleNode("Color");
			prFractalPoint fp;

			fp = new prFractalPoint(
				FractalXmlReader.ReadColor(ndeColor),
					float.Parse( node.Attributes["X"].Value ),
					float.Parse( node.Attributes["Y"].Value ),
					bool.Parse( node.Attributes["IsTransparent"].Value)
				);
			
			return fp;
		}

		#endregion Xml Methods
	}
}
