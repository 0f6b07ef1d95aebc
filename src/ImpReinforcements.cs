/*
 * Implements a summon action that drops units onto random empty board points, one for each
 * configured slot. init reads the SP cost, the localization keys, the icon sprite and summonData,
 * which is JSON for an array of arrays of unit ids. onConfirmPoint deducts SP and walks the slots
 * in order. For each slot it picks a random id and a random empty point, and it waits for each
 * falling summon to finish before the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class ImpReinforcements : ComponentImplement
{
	/// <summary>
	/// Each inner array is one summon slot whose entries are candidate ids; for example,
	/// [["a","b"],["c"]] summons either a or b, then c.
	/// </summary>
	private string[][] summonData;
	private string battleTitleKey = "battleinfo_dungeon_reinforcements_title";
	private string battleDescKey = "battleinfo_dungeon_reinforcements_desc";
	private string iconSprite = "action placeholder";
	private int costSP = 3;
	
	public ImpReinforcements()
	{}
	
	
	
	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init (chessman, action, param);
		if(param != null)
		{
			if(param.ContainsKey("actionSP"))
			{
				this.costSP = int.Parse(param["actionSP"]);
			}
			// A parse failure is logged and leaves summonData null, which makes onConfirmPoint
			// summon nothing.
			if(param.ContainsKey("summonData") && !string.IsNullOrEmpty(param["summonData"]))
			{
				try
				{
					summonData = JsonReader.Deserialize<string[][]>(param["summonData"]);
				}
				catch(Exception e)
				{
					Debug.LogError("[ImpReinforcements][init] Parsing summonData failed. "+ e.Message);
					Debug.LogError(param["summonData"]);
					summonData = null;
				}
			}
			if(param.ContainsKey("iconSprite"))
			{
				this.iconSprite = param["iconSprite"];
			}
			if(param.ContainsKey("battleTitleKey"))
			{
				this.battleTitleKey = param["battleTitleKey"];
			}
			if(param.ContainsKey("battleDescKey"))
			{
				this.battleDescKey = param["battleDescKey"];
			}
		}
	}
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get(this.battleTitleKey);
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get(this.battleDescKey);
	}
	
	public override string getIconSpriteName()
	{
		return this.iconSprite;
	}
	
	public override int getActionSP()
	{
		return this.costSP;
	}
	
	public override bool canDoAction()
	{
		GamePlayManager gamePlayManager = GamePlayManager.instance;
		// The action is usable only while at least one empty point exists, even though any map
		// point is accepted as the target.
		return gamePlayManager.bf.unitController.getEmptyPoints().Count > 0;
	}
	
	public override List<Vector3> getValidPoints()
	{
		return GamePlayManager.instance.bf.unitController.getFullMapPoints();
	}
	
	public override List<Vector3> getActionArea (Vector3 fromPoint)
	{
		return getValidPoints();
	}
	
	public override string descriptionForCannotPlayDialog()
	{
		return DCLocalization.instance.Get("bf_no_space_to_summon");
	}
	
	public override IEnumerator onConfirmPoint (Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		int cost = this.getActionSP();
		if(this._chessman.type == Chessman.ChessmanType.Leader && cost > 0)
		{
			this._chessman.sp -= cost;
		}
		
		List<Vector3> emptyPoints = null;
		// When init did not parse summonData, the loop runs over zero slots.
		for(int i = 0, max = (this.summonData == null) ? 0 : this.summonData.Length; i < max; i++)
		{
			if(this.summonData[i] == null)
			{
				continue;
			}
			
			// Empty points are fetched again for every slot, since each summon fills one; the loop
			// stops once none remain.
			emptyPoints = this.getEmptyPoints(gm);
			if(emptyPoints.Count == 0)
			{
				break;
			}
			
			int randomIdIndex = UnityEngine.Random.Range(0, this.summonData[i].Length);
			string id = this.summonData[i][randomIdIndex];
			// A null id skips the slot without summoning.
			if(id == null)
			{
				continue;
			}
			
			int randomIndex = UnityEngine.Random.Range(0, emptyPoints.Count);
			Vector3 summonPoint =  emptyPoints[randomIndex];
			// The confirmed point is not used; placement comes only from the random empty point.
			yield return gm.StartCoroutine(
				gm.summonFlow.startFallingFlow(
					gm.getPlayer(this._chessman.camp),
					this._chessman,
					ResourceLoader.instance.getChessmanData(id),
					summonPoint));
		}
		
		yield return null;
	}
	
	List<Vector3> getEmptyPoints(GamePlayManager gm)
	{
		return gm.bf.unitController.getEmptyPoints();
	}
}
