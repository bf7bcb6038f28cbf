using System.Collections.Generic;

namespace Malee.Hive.Collections
{
	/// <summary>
	/// A stack with indexed access: index 0 is the top, the most recently pushed item.
	/// </summary>
	public class OrderedStack<T>
	{
		private List<T> _items;

		public OrderedStack(int capacity)
		{
			_items = new List<T>(capacity);
		}

		public int Length { get { return _items.Count; } }

		public T this[int index] { get { return _items[index]; } }

		public void Push(T item)
		{
			_items.Insert(0, item);
		}

		public T Pop()
		{
			T item = _items[0];
			_items.RemoveAt(0);
			return item;
		}

		public void RemoveAt(int index)
		{
			_items.RemoveAt(index);
		}
	}
}
