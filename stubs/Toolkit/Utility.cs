// Stands in for Utility of the maker's Toolkit library, which can't be had; written from Config's calls.
using System;
using System.Collections.Generic;

namespace Toolkit {
	public static class Utility {
		/// <summary>
		/// A new list holding a clone of each item.
		/// </summary>
		public static List<T> Clone<T>(List<T> list) where T : ICloneable {
			return list.ConvertAll(item => (T)item.Clone());
		}
	}
}
