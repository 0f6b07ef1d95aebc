/*
 * Fills a recycled scrolling list of chessman rows, with columnCount pieces per row, from a list
 * that subclasses supply through getData. Start loads the list and resets the cached row count
 * before the base start runs. updateItem builds a row's DisplayChessman children on first use and
 * then binds or hides each one by its list index. Subclasses hook in through getData, getHandler
 * and didUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DCWrapChessman : DCWrapContent
{
    public int columnCount = 5;

    /// <summary>
    /// 0 means the row count is not computed yet. An empty list keeps it at 0, so it is recomputed
    /// on each call.
    /// </summary>
    protected int cachedRowCount = 0;
    protected List<BoxData.ChessData> chessList;

    protected virtual List<BoxData.ChessData> getData() {
        return new List<BoxData.ChessData>();
    }

    protected virtual IUIEventHandler getHandler(DisplayChessman chessman) {
        return null;
    }

    protected virtual void didUpdate(int startIndex, int endIndex, DisplayChessman[] items) {
    }
    
    /// <summary>
    /// Collects, row by row in child order, each piece whose object is active and whose sprite is
    /// enabled.
    /// </summary>
    public List<DisplayChessman> getAllVisibleItems() {
        var ret = new List<DisplayChessman>();
        for (var i = 0; i < mChildren.size; i++) {
            var chessmen = mChildren[i].GetComponentsInChildren<DisplayChessman>();
            if (chessmen != null) {
                for (var j = 0; j < chessmen.Length; j++) {
                    if (NGUITools.GetActive(chessmen[j].gameObject) && chessmen[j].sprite.enabled) {
                        ret.Add(chessmen[j]);
                    }
                }
            }
        }
        return ret;
    }

    public sealed override void Start() {
        cachedRowCount = 0;
        // The list is loaded before base.Start, so anything base.Start asks of getRowCount or
        // updateItem already sees it.
        chessList = getData();
        base.Start();
    }

    protected override int getRowCount() {
        if (cachedRowCount == 0) {
            // Example: 12 pieces and 5 columns give ceil(2.4) = 3 rows.
            cachedRowCount = Mathf.CeilToInt(chessList.Count / (float)columnCount);
        }
        return cachedRowCount;
    }

    protected sealed override void updateItem(Transform item, int index, int rowIndex) {
        if (rowIndex >= 0 && rowIndex < getRowCount()) {

            NGUITools.SetActive(item.gameObject, true);
            // Children are activated before GetComponentsInChildren, which skips inactive objects
            // by default, so all columnCount pieces are found.
            NGUITools.SetActiveChildren(item.gameObject, true);
            int startIndex = rowIndex * columnCount;

            if (item.childCount == 0) {
                for (var i = 0; i < columnCount; i++) {
                    var chessman = DisplayChessman.createDisplayChessman(null, null, item);
                    chessman.setBaseDepth(1);
                    chessman.gameObject.AddComponent<UIDragScrollView>();
                    chessman.GetComponent<DCUIEventHandler>().setHandler(getHandler(chessman));
                }
            }

            ResourceLoader loader = ResourceLoader.instance;
            DisplayChessman[] items = item.GetComponentsInChildren<DisplayChessman>();
            for (var i = 0; i < columnCount; i++) {
                var it = i + startIndex;
                if (it >= chessList.Count) {
                    // Example: row 2 of 12 pieces shows indexes 10 and 11, and columns 2 to 4 are
                    // hidden.
                    items[i].hiddenLayout();
                }else {
                    var data = loader.getChessmanData(chessList[it].chessId);
                    items[i].useData(data, chessList[it]);
                    items[i].handLayout();

                    // Columns sit at x = -258, -133, -8, 117 and 242. Hidden slots keep their
                    // earlier position.
                    items[i].transform.localPosition = new Vector3(i * 125 - 258, 0);
                }
            }

            // endIndex is the last real index, so row 2 of 12 pieces reports (10, 11).
            didUpdate(startIndex, Mathf.Min(startIndex + columnCount - 1, chessList.Count - 1), items);
        }
    }

    public override void clear() {
        base.clear();
        chessList.Clear();
        // Resetting the cache makes the next getRowCount count the emptied list, which gives 0
        // rows.
        cachedRowCount = 0;
    }
}
