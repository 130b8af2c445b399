/*
 * Keeps prColorPoint items in a CollectionBase list, adding, removing by index and casting back on
 * read; bad indices throw from the underlying list.
 */
using System.Collections;

namespace linefrac
{
	/// <summary>
	/// Summary description for prColorPointCollection.
	/// </summary>
	internal class prColorPointCollection : System.Collections.CollectionBase
	{
		public void Add(prColorPoint p)
		{
			base.List.Add(p);
		}
	
		public void Remove(int index) 
		{
			base.List.RemoveAt(index);
		}

		public prColorPoint this[int index] {
			get{return(prColorPoint)base.List[index];}
			set{ base.List[index] = value;} 
		}
	}
}
