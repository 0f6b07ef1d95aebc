/*
 * Summons chessmen for its owner's camp in perform, after a one-second pause, using ids from
 * summonData parsed in onAdd. Each row of summonData gives at most one summon: a random id from
 * that row, placed on a random free cell chosen according to range. The title and description come
 * from localization keys in the param, and getDeadFx supplies a sky rays effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Descendant : SelfDieListener
{
	public enum Range
	{
		Self,
		Near,
		All
	}

	/// <summary>
	/// Parsed from JSON such as [["a","b"],["c"]], which gives one summon per row with the id
	/// picked at random within the row. A null row or a null id is skipped.
	/// </summary>
	private string[][] summonData;

	private string battleTitleKey;

	private string battleDescKey;

	private Range range = Range.Near;

	public override bool canBeDispelled()
	{
		return true;
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		if (_componentData.param != null)
		{
			Dictionary<string, string> param = _componentData.param;
			if (param.ContainsKey("battleTitleKey"))
			{
				battleTitleKey = param["battleTitleKey"];
			}
			if (param.ContainsKey("battleDescKey"))
			{
				battleDescKey = param["battleDescKey"];
			}
			if (param.ContainsKey("range"))
			{
				// Enum.Parse is case-sensitive here and throws on any name other than Self, Near
				// or All.
				range = (Range)Enum.Parse(typeof(Range), param["range"]);
			}
			if (param.ContainsKey("summonData") && !string.IsNullOrEmpty(param["summonData"]))
			{
				try
				{
					summonData = JsonFx.Json.JsonReader.Deserialize<string[][]>(param["summonData"]);
				}
				catch (Exception ex)
				{
					Debug.LogError("[Descendant][onAdd] Parsing summonData failed. " + ex.Message);
					Debug.LogError(param["summonData"]);
					// A malformed summonData is logged and leaves nothing to summon, instead of
					// making onAdd fail.
					summonData = null;
				}
			}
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

	public override string getAddonIconName()
	{
		return null;
	}

	protected override GameObject getDeadFx(GamePlayManager gm)
	{
		return gm.resourcePool.getNextObject("sky rays");
	}

	protected override IEnumerator perform(GamePlayManager gm, GPEvent e)
	{
		yield return new WaitForSeconds(1f);
		if (summonData == null)
		{
			yield break;
		}
		for (int i = 0; i < summonData.Length; i++)
		{
			if (summonData[i] == null)
			{
				continue;
			}
			// Free points are recomputed for each row, so the choice reflects the board at that
			// moment. Once none remain, the remaining rows are dropped.
			List<Vector3> validPoints = getValidPoints(gm);
			if (validPoints.Count <= 0)
			{
				break;
			}
			int randomIdIndex = UnityEngine.Random.Range(0, summonData[i].Length);
			string id = summonData[i][randomIdIndex];
			if (id == null)
			{
				continue;
			}
			Vector3 summonPoint = validPoints[UnityEngine.Random.Range(0, validPoints.Count)];
			yield return gm.StartCoroutine(gm.summonFlow.startSummonDescendantFlow(gm.getPlayer(_chessman.camp), ResourceLoader.instance.getChessmanData(id), summonPoint));
		}
	}

	private List<Vector3> getValidPoints(GamePlayManager gm)
	{
		List<Vector3> list = null;
		switch (range)
		{
		// Self returns this chessman's own point without checking whether it is occupied.
		case Range.Self:
			list = new List<Vector3> { _chessman.point };
			break;
		case Range.Near:
		{
			list = new List<Vector3>();
			// Scans the 3x3 block centred on this chessman and skips cells outside the board or
			// holding a chessman. A chessman at (2, 3) checks x from 1 to 3 and y from 2 to 4.
			for (int i = (int)_chessman.point.y - 1; i <= (int)_chessman.point.y + 1; i++)
			{
				for (int j = (int)_chessman.point.x - 1; j <= (int)_chessman.point.x + 1; j++)
				{
					Vector3 vector = new Vector3(j, i);
					Chessman chessman = null;
					if (!gm.bf.isOutside(vector) && !gm.bf.unitController.tryGetChessman(vector, out chessman))
					{
						list.Add(vector);
					}
				}
			}
			break;
		}
		case Range.All:
		default:
			list = gm.bf.unitController.getEmptyPoints();
			break;
		}
		return list;
	}
}
