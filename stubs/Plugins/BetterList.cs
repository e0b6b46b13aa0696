// Stand-in for NGUI's BetterList<T>: a growing list whose size and items are read directly.
using System;

public class BetterList<T>
{
	private T[] buffer = new T[8];

	public int size = 0;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (size == buffer.Length)
		{
			Array.Resize(ref buffer, buffer.Length * 2);
		}
		buffer[size++] = item;
	}
}
