/*
 * Receives UI events for a GameObject: click, press state, long press, select, drag delta, drop,
 * and notice of removal.
 */
using UnityEngine;

public interface IUIEventHandler
{
	void onClick(GameObject o);
	void onPress(GameObject o, bool isDown);
	void onLongPress(GameObject o);
	void onSelect(GameObject o, bool selected);
	void onDrag(GameObject o, Vector2 delta);
	void onDrop(GameObject o, GameObject drop);
	void willRemove(GameObject o);
}
