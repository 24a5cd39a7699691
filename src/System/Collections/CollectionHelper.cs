using System.Collections.Generic;

namespace System.Collections
{
	public static class CollectionHelper
	{
		/// <summary>
		/// 将ICollection转换为数组
		/// </summary>
		public static T[] ToArray<T>(this ICollection This)
		{
			// The copy runs under SyncRoot, so Count and contents stay consistent against writers
			// that lock the same object.
			lock (This.SyncRoot)
			{
				T[] arrData = new T[This.Count];
				This.CopyTo(arrData, 0);
				return arrData;
			}
		}
		
		/// <summary>
		/// 将ICollection转换为数组
		/// </summary>
		public static T[] ToArray<T>(this ICollection<T> This, int index)
		{
			ICollection coll = This as ICollection;
			// Collections that also implement ICollection take the locked copy above.
			if (coll != null) return ToArray<T>(coll);

			// The copy starts at index, so the array has room for index items before it.
			T[] arrData = new T[This.Count + index];
			This.CopyTo(arrData, index);
			return arrData;
		}

		/// <summary>
		/// 将ValueCollection转换为数组
		/// </summary>
		public static TValue[] ToArray<TKey, TValue>(this Dictionary<TKey, TValue>.ValueCollection This)
		{
			TValue[] arrData = new TValue[This.Count];
			This.CopyTo(arrData, 0);
			return arrData;
		}

		/// <summary>
		/// 将ValueCollection转换为字符串数组
		/// </summary>
		public static string[] ToArray(this Dictionary<string, string>.ValueCollection This)
		{
			string[] arrData = new string[This.Count];
			This.CopyTo(arrData, 0);
			return arrData;
		}

		/// <summary>
		/// 将ValueCollection转换为字符串数组
		/// </summary>
		public static string[] ToArray(this Dictionary<string, object>.ValueCollection This)
		{
			// Every value must be a string or null; array covariance makes storing any other type
			// throw.
			string[] arrData = new string[This.Count];
			This.CopyTo(arrData, 0);
			return arrData;
		}
	}
}
