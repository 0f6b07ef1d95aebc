/*
 * Implements an action that redraws the hero's hand after a two-second aura effect, and redraws
 * once more when the first two hand slots hold no playable piece. onConfirmPoint deducts SP,
 * starts the redraw with validateHeroHand as its callback, then polls each frame until redrawOK is
 * set. didDrawChessman is the only code that sets redrawOK to true, so the action ends only after
 * a callback reaches it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImpShuffle : ComponentImplement
{
	
	
	private bool redrawOK = false;
	private int costSP = 3;
	
	
	//===========================================
	//		monobehavior
	//===========================================
	public ImpShuffle(){}
	
	public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init(chessman, action, param);
		if(param != null)
		{
			if(param.ContainsKey("actionSP"))
			{
				costSP = int.Parse(param["actionSP"]);
			}
		}
	}
	
	//===========================================
	//			public override functions
	//===========================================
	#region implement.IActionComponent members
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_shuffle_title");
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_shuffle_desc");
	}

	public override string descriptionForCannotPlayDialog()
	{
		return DCLocalization.instance.Get("bf_need_two_chesspieces_in_hand");
	}
	
	public override string getIconSpriteName()
	{
		return "action shuffle";
	}
	
	public override int getActionSP()
	{
		return this.costSP;
	}
	
	
	public override bool canDoAction()
	{
		GamePlayManager gm = GamePlayManager.instance;
		// Requires both of the first two hand slots to be filled, which matches the dialog about
		// needing two pieces.
		return gm.hero.hand[0] != null && gm.hero.hand[1] != null;
	}
	
	public override System.Collections.Generic.List<Vector3> getValidPoints()
	{
		// all
		return GamePlayManager.instance.bf.unitController.getFullMapPoints();
	}
	
	public override System.Collections.Generic.List<Vector3> getActionArea(Vector3 fromPoint)
	{
		// all
		return getValidPoints();
	}
	
	public override System.Collections.IEnumerator onConfirmPoint(Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;

		int cost = this.getActionSP();
		if(this._chessman.type == Chessman.ChessmanType.Leader && cost > 0)
		{
			this._chessman.sp -= cost;
		}

		GameObject fx = gm.resourcePool.getNextObject("magic aura c blue");
		DCExtension.placeIn(fx, gm.bf.effectFolder, gm.bf.getLocalPositionByChessman(this._chessman));

		yield return new WaitForSeconds(2F);

		// Reset before each use, so a flag left over from an earlier shuffle cannot end the wait
		// early.
		redrawOK = false;
		gm.hero.redrawFullChessman(gm, validateHeroHand);

		do{
			yield return null;
		}while(!this.redrawOK);
	}
	#endregion
	
	private void validateHeroHand()
	{
		GamePlayManager gm = GamePlayManager.instance;

		int handCount = 0;
		for(int i = 0, max = gm.hero.hand.Count; i < max; i++)
		{
			if(gm.hero.hand[i] != null)
			{
				handCount++;
			}
		}
		
		// With two or fewer pieces in hand, the first redraw is accepted as it is.
		if(handCount <= 2)
		{
			this.didDrawChessman();
			return;
		}
		else
		{
			int i = 0;
			handCount = 0;
			int unacceptable = 0;
			for(int max = 2; i < max; i++)
			{
				Chessman hand = gm.hero.hand[i];
				if(hand != null)
				{
					handCount++;
					if(!this.canPlayChessman(hand))
					{
						unacceptable++;
					}
				}
			}
			
			// If any non-null piece in slots 0 and 1 can be played, the hand stands; if both slots
			// are unplayable or empty, one more redraw runs and its result is accepted without
			// further checks.
			if(handCount != unacceptable)
			{
				this.didDrawChessman();
				return;
			}
		}
		
		gm.hero.redrawFullChessman(gm, this.didDrawChessman);
	}

	private void didDrawChessman()
	{
		redrawOK = true;
	}

	/// <summary>
	/// A piece is playable when any of its IChessmanAction components reports canPlay; a piece with
	/// no actions counts as unplayable.
	/// </summary>
	private bool canPlayChessman(Chessman c)
	{
		List<IChessmanAction> actions = c.getComponents<IChessmanAction>();
		if(actions.Count > 0)
		{
			for(int i = 0; i < actions.Count; i++)
			{
				if(actions[i].canPlay())
				{
					return true;
				}
			}
			return false;
		}
		else
		{
			return false;
		}
	}
}
