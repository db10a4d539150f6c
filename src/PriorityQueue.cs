using System;
using System.Collections.Generic;

/// <summary>
/// Dequeue returns the smallest item. Items are compared when dequeued, so a cost changed while
/// an item waits is still honoured.
/// </summary>
public class PriorityQueue<T> where T : IComparable<T>
{
	private List<T> items = new List<T>();

	public void Enqueue(T item)
	{
		items.Add(item);
	}

	public T Dequeue()
	{
		int min = 0;
		for (int i = 1; i < items.Count; i++)
		{
			if (items[i].CompareTo(items[min]) < 0) min = i;
		}
		T item = items[min];
		items.RemoveAt(min);
		return item;
	}

	public int Count()
	{
		return items.Count;
	}

	public bool Contains(T item)
	{
		return items.Contains(item);
	}
}
