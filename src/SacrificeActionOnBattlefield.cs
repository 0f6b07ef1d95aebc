/*
 * Battlefield action that makes the player pick own units to sacrifice before choosing a point.
 * The hand or skill-icon step marks every eligible own unit with a sacrifice flag, and picks
 * arrive through addOblation and removeOblation. The SacrificeUnit step shows the picked units in
 * their will-sacrifice layout with one enlarged enable flag. On confirm, the picked units are
 * sacrificed first, then the ultimate, leader-skill, effect and dead-flow sequence runs.
 * oblationList is shared between picking, confirming and onQuitStep, which restores and clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SacrificeActionOnBattlefield : ActionOnBattlefield, ISacrificeAction
{
	/// <summary>
	/// The chessmen picked so far; created lazily by addOblation or removeOblation.
	/// </summary>
	protected List<Chessman> oblationList;
	protected List<GamePlayFlag> oblationFlagList;
	
	/// <summary>
	/// Overridden by the "amount" param in onAdd.
	/// </summary>
	protected int oblationAmount = 1; // default value is 1
	
	public int getOblationAmount() { return oblationAmount; }
	public List<Chessman> getSacrificeList() { return oblationList; }
	
	/// <summary>
	/// Returns true once the pick count reaches the required amount. For example, with amount 2 the
	/// first call returns false and the second returns true.
	/// </summary>
	public bool addOblation(Chessman oblation)
	{
		if (oblationList == null)
		{
			oblationList = new List<Chessman>(oblationAmount);
		}
		
		oblationList.Add(oblation);
		
		return oblationList.Count >= oblationAmount;
	}
	
	/// <summary>
	/// With no list yet, it creates an empty one and has nothing to remove.
	/// </summary>
	public void removeOblation(Chessman oblation)
	{
		if (oblationList == null)
		{
			oblationList = new List<Chessman>(oblationAmount);
			return;
		}
		
		oblationList.Remove(oblation);
	}
	
	/// <summary>
	/// int.Parse throws FormatException if "amount" is not an integer.
	/// </summary>
	public override void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		
		ChessmanComponentData componentData = _componentData;
		
		if (componentData.param.ContainsKey("amount"))
		{
			oblationAmount = int.Parse(componentData.param["amount"]);
		}
	}
	
	/// <summary>
	/// hasEnoughAllies is checked first, so the base conditions are only evaluated when enough
	/// units exist.
	/// </summary>
	public override bool canPlay()
	{
		return hasEnoughAllies() && base.canPlay();
	}
	
	/// <summary>
	/// Handles the hand, skill-icon, sacrifice and valid-point steps; any other step type is logged
	/// and ignored.
	/// </summary>
	public override void onEnterStep(Step sender)
	{
		StepHandChessman stepHand = sender as StepHandChessman;
		
		if (stepHand != null)
		{
			state = ActionState.Hand;
			enterHandStep();
			
			return;
		}
		
		StepSkillIcon stepSkill = sender as StepSkillIcon;
		
		if (stepSkill != null)
		{
			state = ActionState.SkillIcon;
			enterHandStep();
			
			return;
		}
		
		StepSacrificeUnit stepSacrifice = sender as StepSacrificeUnit;
		
		if (stepSacrifice != null)
		{
			state = ActionState.SacrificeUnit;
			enterSacrificeStep();
			
			return;
		}
		
		StepValidPoint stepValid = sender as StepValidPoint;
		
		if (stepValid != null)
		{
			state = ActionState.ValidPoint;
			enterValidPointStep(stepValid);
			
			return;
		}
		
		Debug.LogError("[SacrificeActionOnBattlefield][onEnterStep] Cannot handle this step : " + sender.stepName());
	}
	
	public override void onLeaveStep(Step nextStep)
	{
		switch (state)
		{
		case ActionState.Hand:
		case ActionState.SkillIcon:
			
			leaveHandStep(nextStep);
			break;
			
		case ActionState.SacrificeUnit:
			
			leaveSacrificeStep(nextStep);
			break;
			
		case ActionState.ValidPoint:
			
			leaveValidPointStep();
			break;
		}
	}
	
	/// <summary>
	/// Besides the base cleanup, it hides the sacrifice flags. Picked units are returned to their
	/// normal battlefield layout before the pick list is emptied.
	/// </summary>
	public override void onQuitStep()
	{
		GamePlayManager instance = GamePlayManager.instance;
		
		base.onQuitStep();
		
		if (oblationFlagList != null)
		{
			instance.prefabCenter.hideGamePlayFlags(oblationFlagList);
			oblationFlagList.Clear();
		}
		
		if (oblationList != null)
		{
			oblationBattlefieldLayout();
			oblationList.Clear();
		}
	}
	
	/// <summary>
	/// Copies oblationList first, so emptying the field (as onQuitStep does) leaves the list being
	/// sacrificed intact. When ultimate, a 1 s pause separates the sacrifice from the animation.
	/// </summary>
	public override IEnumerator onConfirmPoint(Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;
		List<Chessman> sacrificeList = new List<Chessman>(oblationList);
		
		gm.holdUI();
		
		yield return StartCoroutine(sacrificeOblations(sacrificeList));
		
		if (_isUltimate)
		{
			yield return new WaitForSeconds(1f);
			yield return StartCoroutine(gm.uiController.ultimateController.playUltimateAnimation(_chessman.ultimateName, _chessman.camp));
		}
		
		if (_implement.isSkillAction())
		{
			Hashtable skillEventData = gm.eventCenter.defaultData(Type.OnLeaderSkill);
			
			skillEventData["chessman"] = _chessman;
			skillEventData["actionAddon"] = this;
			
			yield return gm.StartCoroutine(gm.eventCenter.startEvent(Type.OnLeaderSkill, _chessman, skillEventData));
		}
		
		yield return gm.StartCoroutine(_implement.onConfirmPoint(placeOn));

		yield return gm.StartCoroutine(gm.deadFlow.runDeadFlow());
		
		if (_chessman.type == Chessman.ChessmanType.Leader && _chessman.camp == DCPlayer.Camp.Hero)
		{
			gm.hero.didPlayedLeader(_chessman);
		}
		
		gm.releaseUI();
	}
	
	#region protected
	
	/// <summary>
	/// Checks the unit count separately so that a shortage gets its own localized message. Other
	/// failures show the general cannot-play dialog. One Sacrifice flag is placed on each own-camp
	/// unit passing the ImmuneLeaderSkill filter.
	/// </summary>
	protected override void enterHandStep()
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		if (hasEnoughAllies())
		{
			if (canPlay())
			{
				List<Chessman> list = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				
				oblationFlagList = gm.prefabCenter.getGamePlayFlags(list.Count, GamePlayFlag.Style.Sacrifice);
				
				for (int i = 0, count = list.Count; i < count; i++)
				{
					GamePlayFlag flag = oblationFlagList[i];
					flag.point = list[i].point;
					flag.transform.localPosition = gm.bf.pointToLocalPosition(flag.point, 0);
					
					UEHSacrificeFlag handler = new UEHSacrificeFlag();
					handler.init(this, false);
					flag.setHandler(handler);
				}
			}
			else
			{
				gm.stepController.breakSteps();
				
				this.showCannotPlayDialog(gm);
			}
		}
		else
		{
			gm.stepController.breakSteps();
			
			showCannotPlayDialog(gm, DCLocalization.instance.Get("bf_not_enough_unit_for_sacrifice"));
		}
	}
	
	/// <summary>
	/// Guards against null because no sacrifice flags exist when the hand step failed.
	/// </summary>
	protected override void leaveHandStep(Step nextStep)
	{
		if (oblationFlagList != null)
		{
			GamePlayManager gm = GamePlayManager.instance;
			
			gm.prefabCenter.hideGamePlayFlags(oblationFlagList);
			oblationFlagList.Clear();
		}
	}
	
	/// <summary>
	/// Marks the picked units, then shows one enable flag. The flag that toBigFlag returns replaces
	/// the list entry, and leaveSacrificeStep later shrinks it back.
	/// </summary>
	protected void enterSacrificeStep()
	{
		GamePlayManager instance = GamePlayManager.instance;
		
		oblationWillSacrificeLayout();
		
		enableFlagList = instance.prefabCenter.getGamePlayFlags(1, GamePlayFlag.Style.Enable);
		enableFlagList[0] = toBigFlag(enableFlagList[0]);
		
		UEHEnableFlag handler = new UEHEnableFlag();
		handler.init(this);
		enableFlagList[0].setHandler(handler);
	}
	
	/// <summary>
	/// Shrinks the flag before hiding it, so the pooled flag returns at normal size.
	/// </summary>
	protected void leaveSacrificeStep(Step nextStep)
	{
		GamePlayManager instance = GamePlayManager.instance;
		
		toSmallFlag(enableFlagList[0]);
		
		instance.prefabCenter.hideGamePlayFlags(enableFlagList);
	}
	
	protected void oblationWillSacrificeLayout()
	{
		if (oblationList != null)
		{
			for (int i = 0; i < oblationList.Count; i++)
			{
				oblationList[i].willSacrificeLayout();
			}
		}
	}
	
	protected void oblationBattlefieldLayout()
	{
		if (oblationList != null)
		{
			for (int i = 0; i < oblationList.Count; i++)
			{
				oblationList[i].battlefieldLayout(false);
			}
		}
	}
	
	/// <summary>
	/// Outside the Dungeon camp, it counts own units that pass the ImmuneLeaderSkill filter against
	/// oblationAmount. For example, 3 such units with amount 2 gives true.
	/// </summary>
	protected bool hasEnoughAllies()
	{
		// always can sacrifice enemy in dungeon
		if (_chessman.camp == DCPlayer.Camp.Dungeon)
		{
			return true;
		}
		
		GamePlayManager gm = GamePlayManager.instance;
		
		List<Chessman> list = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		
		return list.Count >= oblationAmount;
	}
	
	/// <summary>
	/// Starts every sacrifice but the last without waiting and waits only on the last one. With 3
	/// units, units 0 and 1 run alongside unit 2. After the event center has run, each remaining
	/// unit is marked as out of battle.
	/// </summary>
	protected IEnumerator sacrificeOblations(List<Chessman> list)
	{
		if (list == null || list.Count == 0)
		{
			yield break;
		}
		
		yield return new WaitForSeconds(0.1f);
		
		for (int i = 0, count = list.Count - 1; i < count; i++)
		{
			StartCoroutine(list[i].sacrificeFlow());
		}
		
		yield return StartCoroutine(list[list.Count - 1].sacrificeFlow());
		
		yield return StartCoroutine(GamePlayManager.instance.eventCenter.startEvent());
		
		for (int i = 0, count = list.Count; i < count; i++)
		{
			if (list[i] != null)
			{
				list[i].inBattle = false;
			}
		}
	}
	#endregion
}
