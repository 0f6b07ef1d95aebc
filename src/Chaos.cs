/*
 * Makes a chessman treat every camp as an enemy, its own included, because isEnemy ignores the
 * camp it is given. The manager asks only the last, heaviest EnemyFilter condition, so at weight
 * 100 this decides unless a heavier filter is present.
 */
using System.Collections.Generic;

public class Chaos : Condition, IEnemyFilter {
	
	public Chaos()
	{
		
	}
	
	public override int getWeight()
	{
		return 100;
	}
	
	public override Condition.Category getCategory()
	{
		return Condition.Category.EnemyFilter;
	}
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_chaos_title");
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_chaos_desc");
	}
	
	public override string getAddonIconName()
	{
		return "state chaos";
	}
	
	public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight)
	{
		return _mergeByLast(conditionWithSameWeight);
	}
	
	public bool isEnemy (DCPlayer.Camp targetCamp)
	{
		return true;
	}
}
