/*
 * Hand-chessman handler that posts the notification named at construction after the base click and
 * ignores long press. The finalizer only drops the chessman reference.
 */
using Nomads;

public class UEHWaitClickHandChessman : UEHHandChessman
{
    private string postEventName;

    public UEHWaitClickHandChessman()
    {
    }

    public UEHWaitClickHandChessman(Chessman chessman, string eventName)
    {
        _chessman = chessman;
        postEventName = eventName;
    }

    ~UEHWaitClickHandChessman()
    {
        _chessman = null;
    }

    public override void onClick(UnityEngine.GameObject o)
    {
        base.onClick(o);

        NotificationCenter.DefaultCenter().postNotification(postEventName);
    }

    public override void onLongPress(UnityEngine.GameObject o)
    {
        // do nothing
    }
}
