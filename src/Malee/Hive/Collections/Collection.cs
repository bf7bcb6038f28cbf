using System.Collections.Generic;

namespace Malee.Hive.Collections
{
	/// <summary>
	/// A plain list with indexed access and a Length.
	/// </summary>
	public class Collection<T>
	{
		private List<T> _items = new List<T>();

		public int Length { get { return _items.Count; } }

		public T this[int index] { get { return _items[index]; } }

		public void Add(T item)
		{
			_items.Add(item);
		}

		public bool Remove(T item)
		{
			return _items.Remove(item);
		}
	}
}
