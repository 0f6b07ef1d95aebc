/*
 * Base class for chessman addons that react to gameplay events. onAdd stores the owning chessman
 * and its component data, and the getters expose them along with default display text.
 * activateComponent and deactivateComponent guard the subclass hooks _activate and _deactivate,
 * where subclasses such as ChemistryResearch register and unregister with the event center.
 * onReceiveEvent is the coroutine a registered handler runs, and the base version just yields one
 * frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChessmanComponent : DCBase, IAddon, IGPEventHandler
{
	public enum Type
	{
		ChessmanAction,
		OnLeaderSkill,
		StageStart,
		WillEnterBattlefield,
		DidEnterBattlefield,
		DidActivateItem,
		BattleStart,
		BattleEnd,
		UnitCombat,
		DidTakeDamage,
		WillDie,
		DidDie,
		WillEnterGraveyard,
		DidEnterGraveyard,
		LeaveBattlefield,
		Aura,
		/// <summary>
		/// Never activated in battle; Chessman skips it when it activates its components.
		/// </summary>
		Innate
	}

	/// <summary>
	/// Maps each marker interface to its event Type, with exactly one entry for every Type except
	/// Innate. The static constructor builds it once, before the class is first used.
	/// </summary>
	public static Dictionary<System.Type, Type> TypeMapping;

	protected Chessman _chessman;

	protected ChessmanComponentData _componentData;

	protected bool _isActive;

	static ChessmanComponent()
	{
		Dictionary<System.Type, Type> dictionary = new Dictionary<System.Type, Type>();
		dictionary.Add(typeof(IChessmanAction), Type.ChessmanAction);
		dictionary.Add(typeof(IOnLeaderSkill), Type.OnLeaderSkill);
		dictionary.Add(typeof(IStageStart), Type.StageStart);
		dictionary.Add(typeof(IUnitCombat), Type.UnitCombat);
		dictionary.Add(typeof(IWillEnterBattlefield), Type.WillEnterBattlefield);
		dictionary.Add(typeof(IDidEnterBattlefield), Type.DidEnterBattlefield);
		dictionary.Add(typeof(IDidActivateItem), Type.DidActivateItem);
		dictionary.Add(typeof(IBattleStart), Type.BattleStart);
		dictionary.Add(typeof(IBattleEnd), Type.BattleEnd);
		dictionary.Add(typeof(IDidTakeDamage), Type.DidTakeDamage);
		dictionary.Add(typeof(IWillDie), Type.WillDie);
		dictionary.Add(typeof(IDidDie), Type.DidDie);
		dictionary.Add(typeof(IWillEnterGraveyard), Type.WillEnterGraveyard);
		dictionary.Add(typeof(IDidEnterGraveyard), Type.DidEnterGraveyard);
		dictionary.Add(typeof(ILeaveBattlefield), Type.LeaveBattlefield);
		dictionary.Add(typeof(IAura), Type.Aura);
		TypeMapping = dictionary;
	}

	public virtual void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		_chessman = chessman;
		// Data that is not a ChessmanComponentData leaves _componentData null. getComponentType
		// then logs a warning and falls back to ChessmanAction.
		_componentData = data as ChessmanComponentData;
	}

	public Chessman getChessman()
	{
		return _chessman;
	}

	public virtual int getAddonPriority()
	{
		return 0;
	}

	public virtual bool canBeDispelled()
	{
		return true;
	}

	public ChessmanComponentData getComponentData()
	{
		return _componentData;
	}

	public virtual Type getComponentType()
	{
		if (_componentData != null)
		{
			return _componentData.type;
		}
		Debug.LogWarning("[ChessmanComponent][getComponentType] Component data doesn't exist");
		return Type.ChessmanAction;
	}

	public virtual string getBattleTitle()
	{
		return null;
	}

	public virtual string getBattleDescription()
	{
		return null;
	}

	public virtual string getAddonIconName()
	{
		return null;
	}

	public virtual IEnumerator onReceiveEvent(GPEvent e)
	{
		yield return null;
	}

	/// <summary>
	/// The _isActive flag makes activation idempotent. A second call with no deactivate in between
	/// does not run _activate again, so a subclass does not register with the event center twice.
	/// </summary>
	public void activateComponent()
	{
		if (!_isActive)
		{
			_isActive = true;
			_activate();
		}
	}

	/// <summary>
	/// Likewise, _deactivate runs only for a component that is currently active.
	/// </summary>
	public void deactivateComponent()
	{
		if (_isActive)
		{
			_isActive = false;
			_deactivate();
		}
	}

	protected virtual void _activate()
	{
	}

	protected virtual void _deactivate()
	{
	}
}
