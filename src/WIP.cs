/// <summary>
/// Supplies only localized work-in-progress title and description, no icon, is not dispellable,
/// reports priority -1000, and overrides no event handling.
/// </summary>
public class WIP : ChessmanComponent, IBattleStart {

    public override int getAddonPriority() {
        return -1000;
    }

    public override bool canBeDispelled() {
        return false;
    }

    public override string getAddonIconName() {
        return null;
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_work_in_progress_title");
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_work_in_progress_desc");
    }
}
