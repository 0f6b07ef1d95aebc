/*
 * Defines four battle conditions for chessmen. Each builds its title and description from a
 * localized string with "{num}" replaced by its value. While active, each is registered with the
 * GamePlayManager event center for BattleEnd and unregisters on deactivation.
 * PowerReductionOneTurn and PowerUpOneTurn remove themselves from their chessman when BattleEnd
 * arrives. ChronicPoison damages a living chessman at every BattleEnd, while AcutePoison does this
 * once and then removes itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerReductionOneTurn : PowerReduction, IGPEventHandler {

    #region implemented abstract members of Condition

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_power_reduction_one_turn_title")
            .Replace("{num}",this.reductionPower.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_power_reduction_one_turn_desc")
            .Replace("{num}",this.reductionPower.ToString());
    }

    public override int getWeight() {
        return 104;
    }

    protected override void _activate ()
    {
        base._activate ();
        var gm = GamePlayManager.instance;
        // This registration pairs with the unregister in _deactivate; the base part runs first in
        // both.
        gm.eventCenter.register (ChessmanComponent.Type.BattleEnd,this);
    }

    protected override void _deactivate ()
    {
        base._deactivate ();
        var gm = GamePlayManager.instance;
        gm.eventCenter.unregister (ChessmanComponent.Type.BattleEnd,this);
    }

    #endregion

    public System.Collections.IEnumerator onReceiveEvent (GPEvent e)
    {
        // There is no type check, so any delivered event removes the condition; it registers only
        // for BattleEnd.
        _chessman.cm.removeCondition (this);
        yield return null;
    }
}
public class PowerUpOneTurn : ExtraPower, IGPEventHandler {

    #region implemented abstract members of Condition

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_power_up_oneturn_title")
            .Replace("{num}",additionPower.ToString());
    }
		
    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_power_up_oneturn_desc")
            .Replace("{num}",additionPower.ToString());
    }
		
    public override int getWeight() {
        return 101;
    }
	
    protected override void _activate ()
    {
        base._activate ();
        var gm = GamePlayManager.instance;
        gm.eventCenter.register (ChessmanComponent.Type.BattleEnd,this);
    }

    protected override void _deactivate ()
    {
        base._deactivate ();
        var gm = GamePlayManager.instance;
        gm.eventCenter.unregister (ChessmanComponent.Type.BattleEnd,this);
    }

    #endregion

    public System.Collections.IEnumerator onReceiveEvent (GPEvent e)
    {
		if(e.type == ChessmanComponent.Type.BattleEnd) {
			_chessman.cm.removeCondition(this);
		}
		yield return null;
    }
}
public class AcutePoison : ChronicPoison {

	#region implemented abstract members of Condition
	
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_acute_poison_title")
			.Replace("{num}",this.damage.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_acute_poison_desc")
			.Replace("{num}",this.damage.ToString());
	}

	public override string getAddonIconName() {
		return null;
	}

	public override int getWeight() {
		return 101;
	}


	
	#endregion

	public override System.Collections.IEnumerator onReceiveEvent (GPEvent e)
	{
		if(e.type == ChessmanComponent.Type.BattleEnd) {
			// Removal comes after the damage coroutine finishes, so the poison acts once. Both
			// steps are skipped when hp is 0 or less.
			if (_chessman.hp > 0) {
				// Chessman is alive, take poison damage
				yield return GamePlayManager.instance.StartCoroutine(poisoned());
				_chessman.cm.removeCondition(this);
			}
		}
		yield return null;
	}
}
public class ChronicPoison : Condition, IPoison, IGPEventHandler {

	/// <summary>
	/// Stays 1 when the ConditionData has no "damage" entry.
	/// </summary>
	protected float damage = 1f;
	protected Color effectColor = new Color(0,1f,0,0.3f);

	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);
		// data is taken as ConditionData. "damage" is parsed as a float, so "2.5" gives 2.5 damage
		// per BattleEnd.
		var conditionData = data as ConditionData;
		
		if(conditionData.param != null && conditionData.param.ContainsKey("damage")) {
			damage = float.Parse(conditionData.param["damage"]);
		}
	}

	#region implemented abstract members of Condition
	
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_chronic_poison_title")
			.Replace("{num}",this.damage.ToString());
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_chronic_poison_desc")
			.Replace("{num}",this.damage.ToString());
	}
	
	public override string getAddonIconName() {
		return null;
	}

	public override Category getCategory() {
		return Condition.Category.Poison;
	}
	
	public override int getWeight() {
		return 100;
	}
	
	public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight) {
		// Returns the list as given, so same-weight poisons are not combined.
		return conditionWithSameWeight;
	}
	
	protected override void _activate ()
	{
		var gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.BattleEnd,this);
		
		// _deactivate removes the effect by this same "poison" name.
		_chessman.addEffect("poison",effectColor);


	}
	
	protected override void _deactivate ()
	{	
		var gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd,this);
		
		_chessman.removeEffect("poison");
	}

	
	#endregion

	public virtual System.Collections.IEnumerator onReceiveEvent (GPEvent e)
	{
		if(e.type == ChessmanComponent.Type.BattleEnd) {
			if(_chessman.hp > 0) {
				// Chessman is alive, take poison damage
				yield return GamePlayManager.instance.StartCoroutine(poisoned());
			}
		}
		yield return null;
	}

	protected System.Collections.IEnumerator poisoned() {
		var gm = GamePlayManager.instance;

		// The damage data starts from the event center's defaults, and only "power" is replaced
		// with this condition's damage.
		var damageData = gm.eventCenter.getDefaultDamageData (_chessman, this, _chessman);
		
		damageData["power"] = this.damage;
		
		var fx = gm.resourcePool.getNextObject("poison splash 02");
		fx.placeIn(gm.bf.effectFolder,gm.bf.pointToLocalPosition(_chessman.point,0));
		// A half-second pause lets the splash effect play before the damage is applied.
		yield return new WaitForSeconds(0.5f);
		
		yield return GamePlayManager.instance.StartCoroutine(_chessman.takeDamage(_chessman, damageData));
	}
}
