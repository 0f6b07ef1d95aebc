// Part of the NGUI stand-in: BetterList<T>, NGUI's growable list with a public `size` and a
// Sort that takes a comparison delegate (used by DCWrapContent with UIGrid.SortVertical).
using System;
using System.Collections;
using System.Collections.Generic;

public class BetterList<T> : IEnumerable<T>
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
		set {
			if (i < 0 || i >= size) throw new ArgumentOutOfRangeException("i");
			mItems[i] = value;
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

	public bool Contains(T item) {
		return IndexOf(item) >= 0;
	}

	public int IndexOf(T item) {
		EqualityComparer<T> eq = EqualityComparer<T>.Default;
		for (int i = 0; i < size; i++)
			if (eq.Equals(mItems[i], item)) return i;
		return -1;
	}

	public bool Remove(T item) {
		int i = IndexOf(item);
		if (i < 0) return false;
		RemoveAt(i);
		return true;
	}

	public void RemoveAt(int index) {
		if (index < 0 || index >= size) return;
		size--;
		Array.Copy(mItems, index + 1, mItems, index, size - index);
		mItems[size] = default(T);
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

	public T[] ToArray() {
		T[] copy = new T[size];
		Array.Copy(mItems, copy, size);
		return copy;
	}

	public IEnumerator<T> GetEnumerator() {
		for (int i = 0; i < size; i++) yield return mItems[i];
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}
}
