/*
 * Loads an entire XML document from an open file stream when constructed, and supplies static
 * helpers that rebuild a Color or a Rectangle from a node's named attributes. Both resolvers are
 * set to null, so no external resources are resolved while loading.
 */
using System.IO;
using System.Xml;
using System.Drawing;

namespace linefrac
{
	/// <summary>
	/// A simple class to read XML objects from a file
	/// </summary>
	public class FractalXmlReader
	{
		public XmlTextReader m_xmlTextReader;
		public XmlDocument m_xmlDoc;

        public FractalXmlReader(FileStream fs)
		{
			m_xmlTextReader = new XmlTextReader(fs);
			m_xmlTextReader.XmlResolver = null;
			m_xmlDoc = new XmlDocument();
			m_xmlDoc.XmlResolver = null;
			// Load reads the whole stream here, so malformed XML throws from the constructor.
			m_xmlDoc.Load(m_xmlTextReader);
		}

		public static Color ReadColor(System.Xml.XmlNode node)
		{
			// A missing attribute makes the indexer return null and .Value then throws; a value
			// outside 0 to 255 makes byte.Parse throw.
			byte	a = byte.Parse(node.Attributes["Alpha"].Value);
			byte	r = byte.Parse(node.Attributes["Red"].Value);
			byte	g = byte.Parse(node.Attributes["Green"].Value);
			byte	b = byte.Parse(node.Attributes["Blue"].Value);

			return Color.FromArgb(a, r, g, b);
		}

		public static Rectangle ReadRect(System.Xml.XmlNode node)
		{
			int	left = int.Parse(node.Attributes["left"].Value);
			int	top = int.Parse(node.Attributes["top"].Value);
			int	right = int.Parse(node.Attributes["right"].Value);
			int	bottom = int.Parse(node.Attributes["bottom"].Value);

			return Rectangle.FromLTRB(left, top, right, bottom);
		}
	}
}
