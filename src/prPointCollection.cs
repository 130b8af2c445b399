/*
 * Keeps prPoint items in a CollectionBase list behind typed add, remove and indexer members that
 * check the index against Count first and throw ArgumentException for anything outside 0 to Count
 * - 1, so an empty collection rejects every index.
 */
using System;
using System.Collections;

namespace linefrac
{
	internal class prPointCollection : System.Collections.CollectionBase
	{
		public void Add(prPoint p)
		{
			base.List.Add(p);
		}
	
		public void Remove(int index) 
		{
			if ( index > Count - 1 || index < 0 ) {
				throw new System.ArgumentException("Index out of range","index");
			}
			base.List.RemoveAt(index);
		}

		public prPoint this[int index] {
			get{
				if ( index > Count - 1 || index < 0 ) {
					throw new System.ArgumentException("Index out of range","index");
				}
				return(prPoint)base.List[index];
			}
			set{
				if ( index > Count - 1 || index < 0 ) {
					throw new System.ArgumentException("Index out of range","index");
				}
				base.List[index] = value;} 
		}
	}
}
