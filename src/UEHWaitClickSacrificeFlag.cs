/*
 * Sacrifice-flag handler that posts the notification named in init after the base click. init
 * stores that name before passing the action and selected state to the base init.
 */
using Nomads;

public class UEHWaitClickSacrificeFlag : UEHSacrificeFlag
{
    private string postEventName;

    public override void onClick(UnityEngine.GameObject o)
    {
        base.onClick(o);

        NotificationCenter.DefaultCenter().postNotification(postEventName);
    }

    public void init(IChessmanAction action, bool selected, string eventName)
    {
        postEventName = eventName;
        base.init(action, selected);
    }
}
