/*
 * Orders purchases by category order, then category name, then item name, consulting each key only
 * when the previous keys tie.
 */
using MemoCourses.Models;
using System;
using System.Collections;
using System.Collections.Generic;

namespace MemoCourses.Views
{
	public class CatSorter : Comparer<Achat>
	{

		public override int Compare(Achat x, Achat y)
		{

			int value = x.OrdreCat.CompareTo(y.OrdreCat);
			if (value != 0)
				return value;

			value = x.NomCat.CompareTo(y.NomCat);
			if (value!=0)
				return value;

			// Breaks the final tie by item name.
			return x.Name.CompareTo(y.Name);
		}

		
	}
}
