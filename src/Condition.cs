/*
 * Base class for status conditions attached to a Chessman. onAdd binds the owning chessman and its
 * ConditionData, virtual getters supply category, priority, weight, icon and localized text, and
 * subclasses override _activate/_deactivate for registration work. activateCondition and
 * deactiveCondition are guarded by _isActive, so each hook runs once per state change.
 * mergeSameWeight lets a subclass collapse several conditions that share a weight, using
 * _mergeByLast or _mergeByFirst to keep one and destroy the rest. The P and W constants hold the
 * priority and weight values that subclasses return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Condition : DCScriptBase, IAddon {

	/// <summary>
	/// Groups conditions by the capability interface they implement. CategoryMapping links each
	/// interface type to one of these values, and UNDEFINED is the base default.
	/// </summary>
	public enum Category {
		UNDEFINED,
		EnemyFilter,
		IsElite,
		CapabilityFilter,

		ModifyCombatTarget,
		DisableCombat,
		Diffusion,
		CanCombatAgain,
		CanCounterAttack,
		ChangeCombat,
		ModifyDamage,
		LateModifyDamage,

		ModifyMorale,
		ModifyPower,
		ModifyMaxHp,
		ModifyBattleOrder,
		Poison,

		CanDoAction
	}

	/// <summary>
	/// Priority values returned by getAddonPriority overrides; the action-gating conditions use
	/// -100, -99 and -98.
	/// </summary>
	public const int PWIP							= -1000;

	public const int PKeyMaterial					= -500;

	public const int PLuckyCoin						= -499;

	public const int PContend						= -100;
	public const int PAccumulate					= -99;
	public const int PPioneer						= -98;

	/// <summary>
	/// Weight values returned by getWeight overrides. Many share a value such as 100, so a weight
	/// alone does not identify a condition type.
	/// </summary>
	public const int WChaos                         = 100;
	public const int WElite							= 100;
	public const int WImmuneLeaderSkill				= 100;
	public const int WMascot               			= 101;
	public const int WTaunt							= 100;
	public const int WStealth						= 101;
	public const int WIntermittent					= 100;
	public const int WShackled						= 101;
	public const int WStunned						= 102;

	public const int WMianasBless					= 100;
	public const int WDiffusion						= 100;
	public const int WDragonFlame					= 101;
	public const int WDualStrike					= 100;
	public const int WDualStrikeOneTurn				= 101;
	public const int WStrikeBack					= 100;
	public const int WStrikeBackOneTurn				= 101;
	public const int WCurseAuraEffect               = 100;

	public const int WShooter              			= 101;
	public const int WCriticalStrike				= 102;
	public const int WDefense						= 100;
	public const int WDefenseOneTurn				= 101;
	public const int WDodging						= 102;
	public const int WAbsoluteProtection			= 900;

	public const int WExtraPower					= 100;
	public const int WPowerUpOneTurn				= 101;
	public const int WChargingStrike				= 102;
	public const int WPowerReduction				= 103;
	public const int WPowerReductionOneTurn			= 104;
	public const int WKeelungLovePower				= 105;
	public const int WPartner						= 106;
	public const int WPowerAuraEffect               = 500;
	public const int WFearAuraEffect                = 501;

	public const int WBless							= 100;
	public const int WExtraHp						= 101;
	public const int WHpUpOneTurn					= 102;
	public const int WCover							= 103;

	public const int WFirstAttack					= 100;
	public const int WLastAttack					= 100;
	public const int WNoMorale						= 100;

	public const int WChronicPoison					= 100;
	public const int WAcutePoison					= 101;

	public const int WContend						= 100;
	public const int WAccumulate					= 101;
	public const int WPioneer						= 102;

	/// <summary>
	/// Seventeen interface-to-category entries, one for every enum value except UNDEFINED.
	/// </summary>
	public static Dictionary<Type, Category> CategoryMapping = new Dictionary<Type, Category>() {
		{typeof(IEnemyFilter),			Category.EnemyFilter},
		{typeof(IIsElite),				Category.IsElite},
		{typeof(ICapabilityFilter),		Category.CapabilityFilter},
		{typeof(IModifyCombatTarget),	Category.ModifyCombatTarget},
		{typeof(IDisableCombat),		Category.DisableCombat},
		{typeof(IDiffusion),			Category.Diffusion},
		{typeof(ICanCombatAgain),		Category.CanCombatAgain},
		{typeof(ICanCounterAttack),		Category.CanCounterAttack},
		{typeof(IChangeCombat),			Category.ChangeCombat},
		{typeof(IModifyDamage),			Category.ModifyDamage},
		{typeof(ILateModifyDamage),		Category.LateModifyDamage},
		{typeof(IModifyMorale),			Category.ModifyMorale},
		{typeof(IModifyPower),			Category.ModifyPower},
		{typeof(IModifyMaxHp),			Category.ModifyMaxHp},
		{typeof(IModifyBattleOrder),	Category.ModifyBattleOrder},
		{typeof(IPoison),				Category.Poison},
		{typeof(ICanDoAction),			Category.CanDoAction}
	};

	/// <summary>
	/// Set by onAdd and null until then, so subclass code that reads them must run after
	/// base.onAdd.
	/// </summary>
	protected Chessman _chessman;
	protected ConditionData _conditionData;

	protected bool _isActive;


	public Condition() {}

	public virtual int getAddonPriority() {
		return 0;
	}

	public virtual bool canBeDispelled() {
		return true;
	}

	public virtual void onAdd(Chessman chessman, object data, IAddonSender sender) {
		_chessman = chessman;
		// The as-cast leaves _conditionData null, rather than throwing, when data is some other
		// type.
		_conditionData = data as ConditionData;
	}

	public Chessman getChessman() {
		return _chessman;
	}

	public ConditionData getConditionData() {
		return _conditionData;
	}

	public virtual string getBattleTitle() {
		return null;
	}

	public virtual string getBattleDescription() {
		return null;
	}

	public virtual string getAddonIconName() {
		return null;
	}

	public virtual Category getCategory() {
		return Category.UNDEFINED;
	}

	public virtual int getWeight() {
		// -1 marks a condition that defines no weight of its own.
		return -1;
	}

	/// <summary>
	/// Guarded so repeated calls do not run _activate twice; _isActive is set before _activate
	/// runs.
	/// </summary>
	public void activateCondition() {
		if (!_isActive) {
			_isActive = true;
			_activate();
		}
	}

	public void deactiveCondition() {
		if (_isActive) {
			_isActive = false;
			_deactivate();
		}
	}

	public bool isActive() {
		return _isActive;
	}


	/// <summary>
	/// The default keeps every condition in the list; overrides pick a single survivor.
	/// </summary>
	public virtual List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight) {
		return conditionWithSameWeight;
	}

	/// <summary>
	/// Keeps the last entry. With three conditions, indices 0 and 1 are deactivated, passed to
	/// Unity's Destroy, and removed by RemoveRange(0, 2), leaving the old index 2. Lists of zero or
	/// one entry are returned untouched.
	/// </summary>
	protected List<Condition> _mergeByLast(List<Condition> conditionWithSameWeight) {
		if (conditionWithSameWeight.Count > 1) {
			for (int i = 0; i < conditionWithSameWeight.Count - 1; i++) {
				conditionWithSameWeight[i].deactiveCondition();
				GameObject.Destroy(conditionWithSameWeight[i]);
			}
			conditionWithSameWeight.RemoveRange(0, conditionWithSameWeight.Count - 1);
			return conditionWithSameWeight;
		} else {
			return conditionWithSameWeight;
		}
	}

	/// <summary>
	/// Mirror of _mergeByLast that keeps index 0. With three entries, indices 1 and 2 are
	/// deactivated, destroyed, and removed by RemoveRange(1, 2).
	/// </summary>
	protected List<Condition> _mergeByFirst(List<Condition> conditionWithSameWeight) {
		if (conditionWithSameWeight.Count > 1) {
			for (int i = 1; i < conditionWithSameWeight.Count; i++) {
				conditionWithSameWeight[i].deactiveCondition();
				GameObject.Destroy(conditionWithSameWeight[i]);
			}
			conditionWithSameWeight.RemoveRange(1, conditionWithSameWeight.Count - 1);
			return conditionWithSameWeight;
		} else {
			return conditionWithSameWeight;
		}
	}

	protected virtual void _activate() {
	}

	protected virtual void _deactivate() {
	}
}
