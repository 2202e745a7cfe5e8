/*
 * Growable int list that doubles its array when full, starting at 16 slots. ToArray copies only
 * the used part.
 */
using System;

internal class IntList
{
	private int[] items;
	private int count;
	public int Count
	{
		get
		{
			return this.count;
		}
	}
	public int this[int index]
	{
		get
		{
			return this.items[index];
		}
	}
	public IntList()
	{
		this.items = new int[16];
	}
	/// <summary>
	/// Returns the index at which the value was stored.
	/// </summary>
	public int Add(int value)
	{
		if (this.count == this.items.Length)
		{
			int[] grown = new int[this.count * 2];
			Array.Copy(this.items, 0, grown, 0, this.count);
			this.items = grown;
		}
		this.items[this.count] = value;
		int result = this.count;
		this.count = result + 1;
		return result;
	}
	public int[] ToArray()
	{
		int[] copy = new int[this.count];
		Array.Copy(this.items, 0, copy, 0, this.count);
		return copy;
	}
}
