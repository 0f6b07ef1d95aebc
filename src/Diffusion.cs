/// <summary>
/// Supplies a diffusion power, default 1 and settable from condition data. The manager returns this
/// value from the heaviest Diffusion-category condition. The per-target hook passes the old power
/// through unchanged.
/// </summary>
public class Diffusion : Condition, IDiffusion {

	protected float diffusionPower = 1.0f;

	public Diffusion()
	{
	}

	public override int getWeight()
	{
		return 100;
	}

	public override Condition.Category getCategory()
	{
		return Condition.Category.Diffusion;
	}

	public override string getAddonIconName()
	{
		return null;
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_diffusion_title").Replace("{num}", diffusionPower.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_diffusion_desc").Replace("{num}", diffusionPower.ToString());
	}

	public float getDiffusionPower() {
		return diffusionPower;
	}

	/// <summary>
	/// Virtual so that subclasses can answer per target, as DragonFlame does.
	/// </summary>
	public virtual float updateDiffusionPower(Chessman target, float oldPower) {
		return oldPower;
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);

		if (_conditionData.param != null && _conditionData.param.ContainsKey("diffusionPower")) {
			diffusionPower = float.Parse(_conditionData.param["diffusionPower"]);	
		}
	}


}
