/*
 * Action implementation that summons one chessman, given by summonId, onto any empty battlefield
 * cell. init reads the display text, SP cost, icon and id from the param. onConfirmPoint charges a
 * leader's SP and runs the summon's falling flow at the chosen cell. getActionArea previews the
 * summon's reach by building its IUnitCombat components on the caster's temp folder and merging
 * their areas.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ImpSummonUnit : ComponentImplement
{
	/// <summary>
	/// The title and description are resolved through localization once, in init. They stay null if
	/// their keys are absent.
	/// </summary>
	private string battleTitle;
	private string battleDesc;
	/// <summary>
	/// It is 0 by default, so nothing is charged unless a positive actionSP is given.
	/// </summary>
	private int actionSP;
	private string iconSprite = "action fireball";
	private string summonId = "1";

	/// <summary>
	/// param must not be null; SummonUnit always passes a dictionary.
	/// </summary>
	public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init(chessman, action, param);
		DCLocalization instance = DCLocalization.instance;
		if (param.ContainsKey("battleTitleKey"))
		{
			battleTitle = instance.Get(param["battleTitleKey"]);
		}
		if (param.ContainsKey("battleDescKey"))
		{
			battleDesc = instance.Get(param["battleDescKey"]);
		}
		if (param.ContainsKey("actionSP"))
		{
			actionSP = int.Parse(param["actionSP"]);
		}
		if (param.ContainsKey("iconSprite"))
		{
			iconSprite = param["iconSprite"];
		}
		if (param.ContainsKey("summonId"))
		{
			summonId = param["summonId"];
		}
	}

	public override string getBattleTitle()
	{
		return battleTitle;
	}

	public override string getBattleDescription()
	{
		return battleDesc;
	}

	public override string descriptionForCannotPlayDialog()
	{
		return DCLocalization.instance.Get("bf_no_space_to_summon");
	}

	public override string getIconSpriteName()
	{
		return iconSprite;
	}

	public override int getActionSP()
	{
		return actionSP;
	}

	public override bool canDoAction()
	{
		return getValidPoints().Count > 0;
	}

	public override List<Vector3> getValidPoints()
	{
		GamePlayManager instance = GamePlayManager.instance;
		return instance.bf.unitController.getEmptyPoints();
	}

	public override List<Vector3> getActionArea(Vector3 fromPoint)
	{
		List<IUnitCombat> list = getCombats();
		if (list != null)
		{
			// The first combat's list serves as the accumulator and the rest are appended to it.
			// If there are no combats, or the combat list is empty, the result is null.
			List<Vector3> list2 = null;
			for (int i = 0; i < list.Count; i++)
			{
				if (list2 == null)
				{
					list2 = list[i].getActionArea(fromPoint);
				}
				else
				{
					list2.AddRange(list[i].getActionArea(fromPoint));
				}
			}
			return list2;
		}
		return null;
	}

	public override System.Collections.IEnumerator onConfirmPoint(Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;
		int sp = getActionSP();
		if (_chessman.type == Chessman.ChessmanType.Leader && sp > 0)
		{
			_chessman.sp -= sp;
		}
		yield return gm.StartCoroutine(summonFlow(gm, placeOn));
	}

	private System.Collections.IEnumerator summonFlow(GamePlayManager gm, Vector3 placeOn)
	{
		yield return gm.StartCoroutine(gm.summonFlow.startFallingFlow(gm.getPlayer(_chessman.camp), _chessman, ResourceLoader.instance.getChessmanData(summonId), placeOn));
	}

	private List<IUnitCombat> getCombats()
	{
		_chessman.clearTempFolder();
		ChessmanData chessmanData = ResourceLoader.instance.getChessmanData(summonId);
		List<ChessmanComponentData> components = chessmanData.getComponents<IUnitCombat>();
		if (components != null)
		{
			List<IUnitCombat> list = new List<IUnitCombat>(components.Count);
			for (int i = 0; i < components.Count; i++)
			{
				// Each component is created from the class name stored in its data, then bound to
				// the caster through onAdd with no sender.
				ChessmanComponent chessmanComponent = _chessman.tempFolder.AddComponent(Type.GetType(components[i].name)) as ChessmanComponent;
				chessmanComponent.onAdd(_chessman, components[i], null);
				list.Add(chessmanComponent as IUnitCombat);
			}
			return list;
		}
		return null;
	}
}
