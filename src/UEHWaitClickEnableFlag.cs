/*
 * Enable-flag handler that posts the notification named in init after the base click; init sets
 * the action and that name.
 */
using Nomads;

public class UEHWaitClickEnableFlag : UEHEnableFlag
{
    private string postEventName;

    public override void onClick(UnityEngine.GameObject o)
    {
        base.onClick(o);

        NotificationCenter.DefaultCenter().postNotification(postEventName);
    }

    public void init(IChessmanAction action, string eventName)
    {
        _action = action;
        postEventName = eventName;
    }
}
