/*
 * At battle start, a random nearby ally gets a DefenseOneTurn condition carrying reduceAmount.
 * actionFlow plays the owner's attack animation and a light effect, then flies a temporary shield
 * sprite from the owner to the target while it grows to double size, and adds the condition once
 * the sprite is removed. onAdd reads the amount from params, and _activate and _deactivate
 * subscribe the component to BattleStart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Protection : ChessmanComponent, IBattleStart
{
	/// <summary>
	/// Defaults to 1 and is replaced by the "reduceAmount" param; it is passed to the condition as
	/// a string.
	/// </summary>
	protected float reduceAmount = 1f;

	public Protection()
	{
	}

	public override string getAddonIconName()
	{
		return null;
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_protection_title").Replace("{num}", this.reduceAmount.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_protection_desc").Replace("{num}", this.reduceAmount.ToString());
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		if (_componentData.param != null && _componentData.param.ContainsKey("reduceAmount"))
		{
			this.reduceAmount = float.Parse(_componentData.param["reduceAmount"]);
		}
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		// Neither the owner's hp nor the event type is checked here.
		Chessman target = this.getTarget();
		if (target != null)
		{
			yield return StartCoroutine(this.actionFlow(target));
		}
		yield return null;
		yield break;
	}

	protected override void _activate()
	{
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
	}

	protected override void _deactivate()
	{
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
	}

	protected Chessman getTarget()
	{
		GamePlayManager instance = GamePlayManager.instance;
		// Returns a uniform random entry of the near-ally list, or null when that list is null or
		// empty.
		List<Chessman> nearAllies = instance.bf.unitController.getNearAllies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if (nearAllies == null || nearAllies.Count == 0)
		{
			return null;
		}
		return nearAllies[UnityEngine.Random.Range(0, nearAllies.Count)];
	}

	protected IEnumerator actionFlow(Chessman target)
	{
		GamePlayManager gm = GamePlayManager.instance;
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
		GameObject fx = gm.resourcePool.getNextObject("circular light");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		yield return new WaitForSeconds(0.2f);
		// A bare object holding the flying sprite; it is destroyed after the flight.
		GameObject flying = new GameObject();
		Vector3 fromPos = gm.bf.getLocalPositionByChessman(_chessman);
		// The target spot is offset 32 units right and up from the target's board point.
		Vector3 toPos = gm.bf.pointToLocalPosition(target.point, 0f) + new Vector3(32f, 32f);
		// Flight time is 70% of the duration the UI controller gives for a Hero-camp hand play
		// over that distance.
		float duration = gm.uiController.handChessmanPlayDuration(Vector3.Distance(fromPos, toPos), DCPlayer.Camp.Hero) * 0.7f;
		flying.transform.parent = gm.bf.effectFolder;
		flying.transform.localScale = Vector3.one;
		flying.transform.localPosition = fromPos;
		UISprite tauntSprite = flying.AddComponent<UISprite>();
		tauntSprite.atlas = ResourceLoader.instance.getAtlas("Atlas/ComponentIcon/component atlas");
		tauntSprite.spriteName = "state defense one turn";
		tauntSprite.depth = 54;
		tauntSprite.MakePixelPerfect();
		DCTweenPosition.Begin(flying, duration, toPos);
		// The sprite scales from 1 to 2 over the flight, shaped by the UI controller's play curve.
		TweenScale tweenSca = DCTweenScale.Begin(flying, duration, Vector3.one * 2f);
		tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;
		yield return new WaitForSeconds(duration);
		UnityEngine.Object.Destroy(flying);
		ConditionData defenseData = new ConditionData();
		defenseData.name = "DefenseOneTurn";
		defenseData.param = new Dictionary<string, string>();
		defenseData.param["reduceAmount"] = this.reduceAmount.ToString();
		// The condition is added only after the sprite is destroyed, with the owner as sender.
		target.cm.addCondition(defenseData, _chessman);
		fx.GetComponent<ParticleSystem>().Stop();
		_chessman.revertSpriteFolder(0.2f, new Action(_chessman.resetDepth));
		yield break;
	}
}
