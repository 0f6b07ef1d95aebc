/*
 * Implements an action that summons one configured unit, given by id, onto a chosen empty point
 * through the summon flow's rush path. init reads the localization keys, the icon, the SP cost and
 * the id, then loads that unit's data. To preview targets, getCombats adds the summoned unit's
 * combat components to the caster's temp folder once and caches them. getActionArea then merges
 * their areas for the given point.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ImpRushToBattlefield : ComponentImplement
{
	private string battleTitleKey;
	private string battleDescKey;
	private string iconSprite;
	private string targetId;
	private ChessmanData chessmanData;
	private List<IUnitCombat> _combats;

	private int costSP = -1;

	public ImpRushToBattlefield(){}


	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init (chessman, action, param);
		if(param != null)
		{
			if(param.ContainsKey("battleTitleKey"))
			{
				battleTitleKey = param["battleTitleKey"];
			}
			if(param.ContainsKey("battleDescKey"))
			{
				battleDescKey = param["battleDescKey"];
			}
			if(param.ContainsKey("actionSP"))
			{
				costSP = int.Parse(param["actionSP"]);
			}
			if(param.ContainsKey("iconSprite"))
			{
				iconSprite = param["iconSprite"];
			}
			if(param.ContainsKey("id"))
			{
				targetId = param["id"];
			}
			else
			{
				// A missing id is logged as a warning and falls back to the id "0".
				Debug.LogWarning("[ImpRushToBattlefield][init] TargetId is required");
				targetId = "0";
			}

			// Unit data loads only when param is given; without it, chessmanData stays null.
			this.chessmanData = ResourceLoader.instance.getChessmanData(this.targetId);
		}
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get(battleTitleKey);
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get(battleDescKey);
	}
	
	public override string getIconSpriteName()
	{
		return iconSprite;
	}
	
	public override int getActionSP()
	{
		return costSP;
	}
	
	public override bool canDoAction()
	{
		GamePlayManager gamePlayManager = GamePlayManager.instance;
		return gamePlayManager.bf.unitController.getEmptyPoints().Count > 0;
	}
	
	public override System.Collections.Generic.List<Vector3> getValidPoints()
	{
		GamePlayManager gamePlayManager = GamePlayManager.instance;
		return gamePlayManager.bf.unitController.getEmptyPoints();
	}
	
	public override System.Collections.Generic.List<Vector3> getActionArea(Vector3 fromPoint)
	{
		List<IUnitCombat> components = this.getCombats();
		if(components != null && components.Count > 0)
		{
			List<Vector3> targetArea = null;
			for(int i = 0, max = components.Count; i < max; i++)
			{
				// The first component's returned list becomes the accumulator and the other
				// components' areas are appended to it, so overlapping points can repeat.
				if(targetArea == null)
				{
					targetArea = components[i].getActionArea(fromPoint);
				}
				else
				{
					targetArea.AddRange(components[i].getActionArea(fromPoint));
				}
			}
			return targetArea;
		}
		// Returns null, not an empty list, when there are no combat components.
		return null;
	}
	
	public override string descriptionForCannotPlayDialog()
	{
		return DCLocalization.instance.Get("you_cannot_do_it");
	}
	
	public override System.Collections.IEnumerator onConfirmPoint(Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;

		int sp = getActionSP();
		if(this._chessman.type == Chessman.ChessmanType.Leader && sp > 0)
		{
			this._chessman.sp -= sp;
		}

		yield return gm.StartCoroutine(gm.summonFlow.startRushFlow(this._chessman, this.chessmanData, placeOn));
	}

	List<IUnitCombat> getCombats()
	{
		// Components are created only on the first call; later calls reuse the cached list.
		if(this._combats == null)
		{
			List<ChessmanComponentData> components = this.chessmanData.getComponents<IUnitCombat>();
			if(components != null)
			{
				this._combats = new List<IUnitCombat>(components.Count);
				ChessmanComponent component = null;
				for(int i = 0, max = components.Count; i < max; i++)
				{
					// Each component type is resolved from its data name with Type.GetType, added
					// to the caster's tempFolder and initialised with the caster as owner.
					component = this._chessman.tempFolder.AddComponent(System.Type.GetType(components[i].name)) as ChessmanComponent;
					component.onAdd(this._chessman, components[i], null);
					this._combats.Add(component as IUnitCombat);
				}
			}
		}
		return this._combats;
	}
}
