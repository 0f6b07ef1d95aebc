/*
 * Pass-button handler that posts the notification named in init after the base click.
 */
using Nomads;

public class UEHWaitPass : UEHPassButton
{
    private string postEventName;

    public override void onClick(UnityEngine.GameObject o)
    {
        base.onClick(o);

        NotificationCenter.DefaultCenter().postNotification(postEventName);
    }

    public void init(string eventName)
    {
        postEventName = eventName;
    }
}
