/*
 * Routes NGUI's event messages on this object (OnClick, OnPress, OnSelect, OnDrag, OnDrop) to
 * handlers. Each event goes to its inline delegate set through bind if there is one, and otherwise
 * to the single IUIEventHandler set through setHandler. Long press is detected here: a press
 * starts a real-time timer, and Update fires LongPress once longPressDelay has passed. After that,
 * the click, press-up and select that follow are swallowed. A drag cancels the timer. With
 * autoUpdateCollider on, a collider matching the widget is added or refreshed at Start and
 * whenever a handler is set.
 */
using System;
using UnityEngine;

/*
 * DCUIEventHandler MUST used on NGUI widget.
 * 
 * Because NGUI does not treat toggle button as (is a collider component), this script automatically add widget
 * to "this.gameObject".
 * 
 */

public class DCUIEventHandler : DCBase
{
    public enum EventType
    {
        Click,
        PressUp,
        PressDown,
        LongPress,
        Select,
        Drag,
        Drop
    }

    /// <summary>
    /// Object-level handler, used for any event whose inline delegate is null.
    /// </summary>
    private IUIEventHandler _handler;

    // for long press
    public bool supportLongPress = true;
    public float longPressDelay = 0.5f;
    /// <summary>
    /// True from press down until release, drag, deselect or the long press firing.
    /// </summary>
    private bool _isLongPressCounting;
    /// <summary>
    /// Set when a long press fires and cleared only at the next press down or a deselect, so it
    /// keeps swallowing clicks and press-ups until then.
    /// </summary>
    private bool _longPressTriggered;
    private float _lastPress;

    /// <summary>
    /// When true, Start, setHandler and bind keep a collider on this object in step with its
    /// widget.
    /// </summary>
    public bool autoUpdateCollider = true;

    // inline event
    private Action<GameObject> _onclick;
    private Action<GameObject, bool> _onselect;

    private Action<GameObject> _onpressup;
    private Action<GameObject> _onpressdown;
    private Action<GameObject> _onlongpress;
    private Action<GameObject, Vector2> _ondrag;
    private Action<GameObject, GameObject> _ondrop;

    private void OnClick()
    {
        if (supportLongPress)
        {
            // A click arriving after a long press has fired is dropped.
            if (_longPressTriggered)
            {
                // do nothing
            }
            else
            {
                performHandler(EventType.Click, gameObject);
            }
        }
        else
        {
            performHandler(EventType.Click, gameObject);
        }
    }

    private void OnSelect(bool selected)
    {
        // The flags are cleared before the check below, so a deselect is always dispatched and
        // ends any pending long press.
        if (!selected)
        {
            _longPressTriggered = false;
            _isLongPressCounting = false;
        }

        if (supportLongPress && _longPressTriggered)
        {
            // do nothing
        }
        else
        {
            performHandler(EventType.Select, gameObject, selected);
        }
    }

    private void OnPress(bool isDown)
    {
        if (supportLongPress)
        {
            // Press down restarts the timer and clears the previous long press, so each press can
            // fire at most one LongPress.
            if (isDown)
            {
                _isLongPressCounting = true;
                _longPressTriggered = false;
                _lastPress = Time.realtimeSinceStartup;
            }
            else
            {
                _isLongPressCounting = false;
            }
        }
        if (isDown)
        {
            performHandler(EventType.PressDown, gameObject, isDown);
        }
        else
        {
            // The release that ends a long press is not reported as PressUp.
            if (!_longPressTriggered)
                performHandler(EventType.PressUp, gameObject, isDown);
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (supportLongPress && _isLongPressCounting)
        {
            // Any drag movement cancels the pending long press, so a press that drags never fires
            // LongPress.
            _isLongPressCounting = false;
        }

        performHandler(EventType.Drag, gameObject, delta);
    }

    private void OnDrop(GameObject drop)
    {
        performHandler(EventType.Drop, gameObject, drop);
    }

    private void Update()
    {
        if (supportLongPress && _isLongPressCounting)
        {
            // realtimeSinceStartup is not affected by Time.timeScale. For example, with the
            // default 0.5 delay and a press at 10.0 s, the first frame after 10.5 s fires
            // LongPress once, because the counting flag is cleared at the same moment.
            var interval = Time.realtimeSinceStartup - _lastPress;

            if (interval > longPressDelay)
            {
                _isLongPressCounting = false;
                _longPressTriggered = true;

                performHandler(EventType.LongPress, gameObject);
            }
        }
    }

    /// <summary>
    /// Sets the handler.
    /// The instance that inherited IUIEventHandler
    /// </summary>
    /// <param name="handler">Handler.</param>
    public void setHandler(IUIEventHandler handler)
    {
        // Inline delegates are cleared first, so bind calls made before setHandler are lost. Bind
        // after setting the handler.
        removeInlineHandlers();

        if (_handler != null)
        {
            // make relative script to remove this handler
            _handler.willRemove(gameObject);
        }

        _handler = handler;

        if (handler != null && autoUpdateCollider)
            correctCollider();
    }

    public IUIEventHandler getHandler()
    {
        return _handler;
    }

    /// <summary>
    /// Unbind event handling (second way)
    /// </summary>
    /// <param name="eventType">Event type.</param>
    public void unbind(EventType eventType)
    {
        // Only these four events can be unbound one at a time. The Select, Drag and Drop delegates
        // are cleared only by setHandler, which clears every inline delegate.
        switch (eventType)
        {
            case EventType.Click:
                _onclick = null;
                break;
            case EventType.PressDown:
                _onpressdown = null;
                break;
            case EventType.PressUp:
                _onpressup = null;
                break;
            case EventType.LongPress:
                _onlongpress = null;
                break;

            default:
                Debug.LogWarning("[DCUIEventHandler][unbind] Incorrect event type");
                break;
        }
    }

    /// <summary>
    /// Bind event handling (second way)
    /// </summary>
    /// <param name="eventType">Event type.</param>
    /// <param name="handler">Handler.</param>
    public void bind(EventType eventType, Action<GameObject> handler)
    {
        switch (eventType)
        {
            case EventType.Click:
                _onclick = handler;
                break;
            case EventType.PressDown:
                _onpressdown = handler;
                break;
            case EventType.PressUp:
                _onpressup = handler;
                break;
            case EventType.LongPress:
                _onlongpress = handler;
                break;

            default:
                Debug.LogWarning("[DCUIEventHandler][bind] Incorrect event type");
                break;
        }

        // The collider is refreshed whenever handler is not null, even if the event type was
        // rejected above.
        if (handler != null && autoUpdateCollider)
            correctCollider();
    }

    /// <summary>
    /// Bind event handling (second way)
    /// </summary>
    /// <param name="eventType">Event type.</param>
    /// <param name="handler">Handler.</param>
    public void bind(EventType eventType, Action<GameObject, bool> handler)
    {
        switch (eventType)
        {
            case EventType.Select:
                _onselect = handler;
                break;

            default:
                Debug.LogWarning("[DCUIEventHandler][bind] Incorrect event type");
                break;
        }

        if (handler != null && autoUpdateCollider)
            correctCollider();
    }

    /// <summary>
    /// Bind event handling (second way)
    /// </summary>
    /// <param name="eventType">Event type.</param>
    /// <param name="handler">Handler.</param>
    public void bind(EventType eventType, Action<GameObject, Vector2> handler)
    {
        switch (eventType)
        {
            case EventType.Drag:
                _ondrag = handler;
                break;

            default:
                Debug.LogWarning("[DCUIEventHandler][bind] Incorrect event type");
                break;
        }

        if (handler != null && autoUpdateCollider)
            correctCollider();
    }

    /// <summary>
    /// Bind event handling (second way)
    /// </summary>
    /// <param name="eventType">Event type.</param>
    /// <param name="handler">Handler.</param>
    public void bind(EventType eventType, Action<GameObject, GameObject> handler)
    {
        switch (eventType)
        {
            case EventType.Drag:
            case EventType.Drop:
                _ondrop = handler;
                break;

            default:
                Debug.LogWarning("[DCUIEventHandler][bind] Incorrect event type");
                break;
        }

        if (handler != null && autoUpdateCollider)
            correctCollider();
    }

    /// <summary>
    /// Click and LongPress carry no parameter, so they go through here with null.
    /// </summary>
    private void performHandler(EventType eventType, GameObject o)
    {
        performHandler(eventType, o, null);
    }

    /// <summary>
    /// The parameter is unboxed per event: bool for press and select, Vector2 for drag, and
    /// GameObject for drop.
    /// </summary>
    private void performHandler(EventType eventType, GameObject o, object param)
    {
        switch (eventType)
        {
            case EventType.Click: // Click is a special inline event
                if (_onclick != null)
                {
                    _onclick(o);
                }
                else if (_handler != null)
                {
                    _handler.onClick(o);
                }

                break;
            case EventType.PressUp:
            case EventType.PressDown: // Press is a special inline event
                // PressUp and PressDown share one branch, and the bool parameter decides the
                // direction. If the inline delegate for that direction is null, the handler's
                // onPress is used even when the other direction has a delegate.
                if ((bool) param && _onpressdown != null)
                {
                    _onpressdown(o);
                }
                else if (!(bool) param && _onpressup != null)
                {
                    _onpressup(o);
                }
                else if (_handler != null)
                {
                    _handler.onPress(o, (bool) param);
                }

                break;
            case EventType.Select:
                if (_onselect != null)
                {
                    _onselect(o, (bool) param);
                }
                else if (_handler != null)
                {
                    _handler.onSelect(o, (bool) param);
                }

                break;
            case EventType.LongPress:
                if (_onlongpress != null)
                {
                    _onlongpress(o);
                }
                else if (_handler != null)
                {
                    _handler.onLongPress(o);
                }

                break;
            case EventType.Drag:
                if (_ondrag != null)
                {
                    _ondrag(o, (Vector2) param);
                }
                else if (_handler != null)
                {
                    _handler.onDrag(o, (Vector2) param);
                }

                break;
            case EventType.Drop:
                if (_ondrop != null)
                {
                    _ondrop(o, (GameObject) param);
                }
                else if (_handler != null)
                {
                    _handler.onDrop(o, (GameObject) param);
                }

                break;
            default:
                Debug.LogError("[DCUIEventHandler][performHandler] Invalid event type: " + eventType);
                break;
        }
    }

    private void removeInlineHandlers()
    {
        _onclick = null;
        _onselect = null;
        _onpressup = null;
        _onpressdown = null;
        _onlongpress = null;
        _ondrag = null;
        _ondrop = null;
    }

    private void correctCollider()
    {
        // Adds a widget-sized collider when none exists; otherwise resizes the existing one to the
        // widget.
        if (GetComponent<Collider>() == null)
        {
            NGUITools.AddWidgetCollider(gameObject);
        }
        else
        {
            NGUITools.UpdateWidgetCollider(gameObject);
        }
    }

    private void Start()
    {
        if (autoUpdateCollider)
            correctCollider();
    }

    private void OnDestroy()
    {
        // Passing null makes the current handler receive willRemove and clears every inline
        // delegate, without touching the collider.
        setHandler(null);
    }
}
