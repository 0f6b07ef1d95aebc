/*
 * Recycles a fixed set of child rows to show a longer vertical list inside an NGUI scroll view.
 * Start sizes the drag container to the full list height, gathers the children and sorts them into
 * a column spaced itemSize apart, and fills every row once. After that, each clip move of the
 * panel runs wrapContent. wrapContent moves rows that drift more than half the column's height
 * from the panel centre to the opposite end and asks onUpdateItem to refill them. Rows whose
 * computed index falls outside getRowCount are deactivated.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DCWrapContent : DCBase
{
	//rows in the scroll view
	public int rowCount = 0;
	public int itemSize = 100;
	public bool cullContent = true;//if true, hide the item out of the clip
	public UIDragScrollView dragScrollView;
	protected Transform mTrans;
	protected UIPanel mPanel;
	protected UIScrollView mScroll;
	
	protected BetterList<Transform> mChildren = new BetterList<Transform>();
	public OnUpdateItem onUpdateItem;
	public OnClear onClear;
	
	// Use this for initialization
	public virtual void Start(){
		initContainer();
		sortBasedOnScrollMovement();
		wrapContent(true);
		if(mScroll!=null)
		{//force it to show the first data
			  // Later clip movements rewrap the rows without forcing updates; only moved rows are
			  // refilled.
			  mScroll.GetComponent<UIPanel>().onClipMove = OnMove;
              if (mScroll.dragEffect == UIScrollView.DragEffect.MomentumAndSpring)  mScroll.dragEffect = UIScrollView.DragEffect.Momentum;
              // This goes through dragScrollView rather than mScroll, so that field must be
              // assigned before Start runs.
              dragScrollView.scrollView.Scroll(0.001f);  
		}
	}	
	
	public List<GameObject> getVisibleObjects(){
		List<GameObject> vis = new List<GameObject>();
		for (int i = 0; i < mChildren.size; ++i){
			if(NGUITools.GetActive(mChildren[i].gameObject)){
				vis.Add(mChildren[i].gameObject);
			}
		}
		return vis;
	}
	
	protected virtual void OnMove (UIPanel panel) {
		wrapContent(false);
    }
	
	protected virtual int getRowCount(){
		return rowCount;
	}
	
	protected virtual void updateItem(Transform item, int index, int rowIndex){
		if (onUpdateItem != null) onUpdateItem(item.gameObject, index, rowIndex);
	}
	
    /// <summary>
    /// Finds the nearest UIPanel above this object and the UIScrollView on that same object;
    /// returns false when there is no scroll view, and the callers then skip their work.
    /// </summary>
    protected bool cacheScrollView(){
        mTrans = transform;
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
		mScroll = mPanel.GetComponent<UIScrollView>();
        if (this.mScroll == null) return false;		
		return true;
    }
	
	void resetChildPositions()
    {
        for (int i = 0; i < mChildren.size; ++i)
        {
            Transform t = mChildren[i];
            // Row i sits at y = -i*itemSize, so with itemSize 100 the child at i = 3 starts at
            // -300; wrapContent later reads the row index back from this position.
            t.localPosition = new Vector3(0, -i * itemSize, 0);
        }
    }
	
	public void sortBasedOnScrollMovement()
	{
		if (!cacheScrollView()) return;
		mChildren.Clear();	
        for (int i = 0; i < mTrans.childCount; ++i)
        {
            Transform t = mTrans.GetChild(i);
            mChildren.Add(t);
        }
        mChildren.Sort(UIGrid.SortVertical);
        resetChildPositions();		
	}
	
	public void wrapContent(bool forceUpdate)
	{
		// extents is half the column height. With itemSize 100 and 6 children it is 300, so a row
		// more than 300 below the centre jumps up by 600, and one more than 300 above it drops by
		// 600.
		float extents = itemSize * mChildren.size * 0.5f;
        // The panel corners are converted into this transform's local space so they compare
        // directly with child positions; the midpoint of opposite corners 0 and 2 is the visible
        // centre.
        Vector3[] corners = mPanel.worldCorners;
        for (int i = 0; i < 4; ++i)
        {
            Vector3 v = corners[i];
            v = mTrans.InverseTransformPoint(v);
            corners[i] = v;
        }
        Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);

        float maxY = corners[0].y - itemSize;
        float minY = corners[2].y + itemSize;
        for (int i = 0; i < mChildren.size; ++i)
        {
            Transform t = mChildren[i];
            float distance = t.localPosition.y - center.y;
            bool shouldUpdate = forceUpdate;
            if (distance < -extents)
            {
                t.localPosition += new Vector3(0, extents * 2, 0);
                distance = t.localPosition.y - center.y;
				shouldUpdate = true;
            }
            else if (distance > extents)
            {
                t.localPosition -= new Vector3(0, extents * 2, 0);
                distance = t.localPosition.y - center.y;
				shouldUpdate = true;
            }
			// The row index is the negated position divided by itemSize, then truncated: y = -300
			// with itemSize 100 gives row 3.
			int index = (int)(t.localPosition.y/itemSize) * -1;
			if(index < 0 || index >= getRowCount()){
				NGUITools.SetActiveSelf(t.gameObject,false);
			}else{
				if(cullContent){
					// The panel's clip offset is added and this transform's own offset removed
					// before the bounds test; a row that is currently pressed keeps whatever
					// active state it has.
					distance += mPanel.clipOffset.y - mTrans.localPosition.y;
					if(!UICamera.IsPressed(t.gameObject))
						NGUITools.SetActiveSelf(t.gameObject,(distance > maxY && distance < minY));
				}
				
					
			}
			
			if(shouldUpdate == true) {
				// The callback receives the child slot i and the data row index; it runs on forced
				// passes and whenever the row was just moved.
				updateItem(t, i , index);
			}
        }
	}
	
	public void  initContainer () {		
        if (!cacheScrollView()) return;
		int rowCount = getRowCount();
        // The drag container gets a top pivot and the full list height, rowCount*itemSize. It is
        // placed half an item above this transform so its top edge lines up with the top of row 0,
        // and its collider is then resized to match.
        var container = dragScrollView.GetComponent<UIWidget>();
        container.pivot = UIWidget.Pivot.Top;
		container.height = rowCount * itemSize;
		container.transform.localPosition = new Vector3(0, mTrans.localPosition.y + itemSize* 0.5f);			
		NGUITools.UpdateWidgetCollider(container.gameObject);
	}
	
	public delegate void OnClear(List<GameObject> children);
	
	/// <summary>
	/// Hands the child GameObjects to onClear; with no listener it does nothing.
	/// </summary>
	public virtual void clear(){
		if(onClear != null){
			List<GameObject> children = new List<GameObject>(mChildren.size);
			for(int i = 0;i < mChildren.size;i++){
				children.Add(mChildren[i].gameObject);
			}
			onClear(children);
		}
	}
	
	public delegate void OnUpdateItem(GameObject go, int index, int rowIndex);
}
