using System.Collections.Generic;

namespace Malee.Hive
{
	public static class CollectionExtensions
	{
		public static void AddIfNotNull<T>(this List<T> list, T item)
		{
			if (item != null)
				list.Add(item);
		}

		/// <summary>
		/// True when the list exists and holds at least one item.
		/// </summary>
		public static bool IsValid<T>(this List<T> list)
		{
			return list != null && list.Count > 0;
		}
	}
}
