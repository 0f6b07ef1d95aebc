/// <summary>
/// A Diffusion at weight 101, which outranks the plain one in the manager's lookup. For a target
/// carrying the "tag_dragon" tag it answers -1, and for every other target it passes the old power
/// through. The description fills in that tag's localized name.
/// </summary>
public class DragonFlame : Diffusion {

	protected string immuneTagName = "tag_dragon";

	public DragonFlame()
	{	
	}

	public override int getWeight()
	{
		return 101;
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_dragon_flame_title").Replace("{num}", diffusionPower.ToString());
	}

	public override string getBattleDescription()
	{
		DCLocalization localization = DCLocalization.instance;
		string tagName = string.Format(localization.Get("tag_format"), localization.Get(immuneTagName));
		return localization.Get("battleinfo_dragon_flame_desc").Replace("{num}", diffusionPower.ToString()).Replace("{tag_dragon}", tagName);
	}

	public override float updateDiffusionPower(Chessman target, float oldPower) {
		if (target.hasTag(immuneTagName)) {
			return -1.0f;
		} else {
			return oldPower;
		}
	}

}
