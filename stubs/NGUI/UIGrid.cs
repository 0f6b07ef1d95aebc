// Part of the NGUI stand-in: UIGrid (children laid out in fixed-size cells, in order) and UITable
// (children laid out in rows of `columns`, each cell as large as its widget, with padding). Both
// lay out on Reposition, on their first Update, and on the Update after repositionNow is set;
// only local positions are set.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Cells in a line before the next line starts (0: one line).</summary>
	public int maxPerLine;
	public bool hideInactive = true;
	/// <summary>Order the children by name before laying them out.</summary>
	public bool sortByName;

	bool mReposition = true;

	/// <summary>Lays the children out on the next Update.</summary>
	public bool repositionNow {
		set { if (value) { mReposition = true; enabled = true; } }
	}

	/// <summary>For sorting transforms from top to bottom (higher y first).</summary>
	public static int SortVertical(Transform a, Transform b) {
		return b.localPosition.y.CompareTo(a.localPosition.y);
	}

	public static int SortByName(Transform a, Transform b) {
		return string.CompareOrdinal(a.name, b.name);
	}

	/// <summary>The children to lay out, in sibling order (or by name), leaving out inactive ones when asked.</summary>
	internal static List<Transform> ChildList(Transform t, bool hideInactive, bool byName) {
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < t.childCount; i++) {
			Transform child = t.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
		}
		if (byName) list.Sort(SortByName);
		return list;
	}

	void Update() {
		if (mReposition) Reposition();
	}

	/// <summary>Cell i goes to (x, -y) in cells, filling lines of maxPerLine along the arrangement.</summary>
	public void Reposition() {
		mReposition = false;
		List<Transform> list = ChildList(transform, hideInactive, sortByName);
		int x = 0, y = 0;
		foreach (Transform child in list) {
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) {
				x = 0;
				y++;
			}
		}
	}
}

public class UITable : MonoBehaviour
{
	/// <summary>Cells in a row (0: one row).</summary>
	public int columns;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;
	/// <summary>Order the children by name before laying them out.</summary>
	public bool sorted;

	bool mReposition = true;

	/// <summary>Lays the children out on the next Update.</summary>
	public bool repositionNow {
		set { if (value) { mReposition = true; enabled = true; } }
	}

	void Update() {
		if (mReposition) Reposition();
	}

	/// <summary>
	/// Rows from the top down, cells from the left: each column is as wide as its widest widget,
	/// each row as tall as its tallest, with padding around every cell.
	/// </summary>
	public void Reposition() {
		mReposition = false;
		List<Transform> list = UIGrid.ChildList(transform, hideInactive, sorted);
		int cols = columns > 0 ? columns : Mathf.Max(1, list.Count);
		int rows = list.Count == 0 ? 0 : (list.Count + cols - 1) / cols;
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];
		for (int i = 0; i < list.Count; i++) {
			Vector2 size = SizeOf(list[i]);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], size.y);
		}
		float y = 0f;
		for (int r = 0; r < rows; r++) {
			float x = 0f;
			for (int c = 0; c < cols; c++) {
				int i = r * cols + c;
				if (i >= list.Count) break;
				Transform child = list[i];
				child.localPosition = new Vector3(x + padding.x, y - padding.y, child.localPosition.z);
				x += colWidth[c] + padding.x * 2f;
			}
			y -= rowHeight[r] + padding.y * 2f;
		}
	}

	static Vector2 SizeOf(Transform t) {
		UIWidget w = t.GetComponent<UIWidget>();
		if (w == null) return Vector2.zero;
		Vector3 s = t.localScale;
		return new Vector2(w.width * s.x, w.height * s.y);
	}
}
