/*
 * Wraps an indented UTF-8 XmlTextWriter around a file stream and writes rectangles and colors as
 * empty elements whose attributes match what FractalXmlReader parses back. Other callers write
 * straight through m_xmlTextWriter, and nothing here closes or flushes it.
 */
using System.IO;
using System.Xml;
using System.Drawing;
using System.Text;

namespace linefrac
{
	/// <summary>
	/// A simple class to serialize objects to an XmlTextWriter
	/// </summary>
	public class FractalXmlWriter
	{
		public XmlTextWriter m_xmlTextWriter;

		public FractalXmlWriter(FileStream fs)
		{
			m_xmlTextWriter = new XmlTextWriter(fs, System.Text.Encoding.UTF8);
			m_xmlTextWriter.Formatting = Formatting.Indented;
		}

		public void WriteRectElement(string elemName, Rectangle rc)
		{
			m_xmlTextWriter.WriteStartElement(elemName);

			// The attribute order differs from the order the reader reads them in, which is
			// harmless because the reader looks attributes up by name. Right and Bottom are the
			// far edges, matching the reader's FromLTRB.
			m_xmlTextWriter.WriteAttributeString("left", rc.Left.ToString());
			m_xmlTextWriter.WriteAttributeString("right", rc.Right.ToString());
			m_xmlTextWriter.WriteAttributeString("top", rc.Top.ToString());
			m_xmlTextWriter.WriteAttributeString("bottom", rc.Bottom.ToString());

			m_xmlTextWriter.WriteEndElement();
		}

		public void WriteColorElement(string elemName, System.Drawing.Color c)
		{
			m_xmlTextWriter.WriteStartElement(elemName);

			// Each channel is written as a decimal byte, which byte.Parse reads back on load.
			m_xmlTextWriter.WriteAttributeString("Alpha", c.A.ToString());
			m_xmlTextWriter.WriteAttributeString("Red", c.R.ToString());
			m_xmlTextWriter.WriteAttributeString("Green", c.G.ToString());
			m_xmlTextWriter.WriteAttributeString("Blue", c.B.ToString());

			m_xmlTextWriter.WriteEndElement();
		}
	}
}
