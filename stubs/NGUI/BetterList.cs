// Part of the NGUI stand-in: BetterList<T>, NGUI's growable list with a public `size` and a
// Sort that takes a comparison delegate (used by DCWrapContent with UIGrid.SortVertical).
using System;
using System.Collections.Generic;

public class BetterList<T>
{
	public delegate int CompareFunc(T left, T right);

	T[] mItems = new T[8];

	/// <summary>The number of items in the list.</summary>
	public int size;

	public T this[int i] {
		get {
			if (i < 0 || i >= size) throw new ArgumentOutOfRangeException("i");
			return mItems[i];
		}
	}

	public void Add(T item) {
		if (size == mItems.Length) Array.Resize(ref mItems, mItems.Length * 2);
		mItems[size++] = item;
	}

	public void Clear() {
		Array.Clear(mItems, 0, mItems.Length);
		size = 0;
	}

	/// <summary>A stable sort by the comparison.</summary>
	public void Sort(CompareFunc comparer) {
		List<KeyValuePair<int, T>> indexed = new List<KeyValuePair<int, T>>();
		for (int i = 0; i < size; i++) indexed.Add(new KeyValuePair<int, T>(i, mItems[i]));
		indexed.Sort((a, b) => {
			int c = comparer(a.Value, b.Value);
			return c != 0 ? c : a.Key.CompareTo(b.Key);
		});
		for (int i = 0; i < size; i++) mItems[i] = indexed[i].Value;
	}

}
