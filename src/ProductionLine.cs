/*
 * A SummonRetinue that performs its summon at battle start: _activate and _deactivate register it
 * for BattleStart, and onReceiveEvent runs the inherited circular light wall summon when the owner
 * is alive, summon data exists and at least one valid point is found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProductionLine : SummonRetinue, IBattleStart
{
	public ProductionLine()
	{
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

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		// A dead owner or missing summonData skips the summon entirely.
		if (_chessman.hp > 0f && this.summonData != null)
		{
			GamePlayManager gm = GamePlayManager.instance;
			List<Vector3> validPoints = this.getValidPoints(gm);
			// Only the "CircularLightWall" effect is handled; any other effect value summons
			// nothing here.
			if (validPoints.Count > 0 && this.effect == "CircularLightWall")
			{
				yield return StartCoroutine(this.circularLightWallSummonFlow(gm, validPoints));
			}
		}
		yield return null;
		yield break;
	}
}
