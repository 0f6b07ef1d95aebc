/*
 * An IUIEventHandler that ignores every event except deselection, on which it runs the action
 * given to onLoseFocus, if there is one. When DCUIEventHandler replaces or drops it, willRemove
 * clears that action and destroys this component.
 */
using System;
using UnityEngine;

public class UEHLoseFocusSensor : DCScriptBase, IUIEventHandler
{
    private Action _loseFocusHandler;

    public void onLoseFocus(Action handler)
    {
        _loseFocusHandler = handler;
    }

    public Action getLoseFocusHandler()
    {
        return _loseFocusHandler;
    }

    public void onClick(GameObject o)
    {
    }

    public void onPress(GameObject o, bool isDown)
    {
    }

    public void onLongPress(GameObject o)
    {
    }

    public void onSelect(GameObject o, bool selected)
    {
        if (!selected && _loseFocusHandler != null)
        {
            _loseFocusHandler();
        }
    }

    public void onDrag(GameObject o, Vector2 delta)
    {
    }

    public void onDrop(GameObject o, GameObject drop)
    {
    }

    public void willRemove(GameObject o)
    {
        _loseFocusHandler = null;
        Destroy(this);
    }
}
