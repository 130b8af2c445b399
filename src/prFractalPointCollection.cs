/*
 * Typed list of prFractalPoint built on CollectionBase whose Add, Insert, Remove and indexer
 * setter first call the virtual OnPointCollectionAboutToChange hook, so a subclass reacts before
 * the list changes; it writes itself to XML as one element holding every point.
 */
using System;
using System.Collections;

namespace linefrac
{
	[Serializable()]
	public class prFractalPointCollection : CollectionBase 
	{
		public void Add(prFractalPoint p) 
		{
			OnPointCollectionAboutToChange();
			List.Add(p);
		}
		public void Insert(int index, prFractalPoint p) 
		{
			OnPointCollectionAboutToChange();
			List.Insert(index, p);
		}
		public void Remove(int index) 
		{
			OnPointCollectionAboutToChange();
			List.RemoveAt(index);
		}
		public prFractalPoint this[int index]  
		{
			get  
			{
				return((prFractalPoint) List[index]);
			}
			set 
			{
				OnPointCollectionAboutToChange();
				List[index] = value;
			} // set()
		}

		//
		// because XmlSerializer/Deserializer is beyond me, I implement manually :)
		//
		public void XmlSerialize(string attrName, ref FractalXmlWriter fxw)
		{
			fxw.m_xmlTextWriter.WriteStartElement(attrName, "");

				fxw.m_xmlTextWriter.WriteAttributeString("Version", "1");
				fxw.m_xmlTextWriter.WriteAttributeString("Count", this.Count.ToString());

				// Each point becomes a child named with its index, for example FractalPoint_0 then
				// FractalPoint_1, matching the Count attribute written above.
				for ( int i = 0; i < List.Count; ++i )
					this[i].XmlSerialize("FractalPoint_" + i.ToString(), ref fxw);

			fxw.m_xmlTextWriter.WriteEndElement();
		}

		virtual public void OnPointCollectionAboutToChange() { } // override and deal with changes
	}
}
