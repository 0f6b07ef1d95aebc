using Nomads;

public class UEHWaitClickSkillIcon : UEHSkillDialogIcon
{
    private string postEventName;

    public override void onClick(UnityEngine.GameObject o)
    {
        base.onClick(o);

        // Only an active (Proactive) skill posts the event; other skill types do only the base click.
        if (_skillType == SkillIcon.SkillType.Proactive)
        {
            NotificationCenter.DefaultCenter().postNotification(postEventName);
        }
    }

    public void init(IChessmanAction action, SkillIcon.SkillType skillType, string eventName)
    {
        postEventName = eventName;
        // The first argument to the base init is passed as null.
        base.init(null, action, skillType);
    }
}
