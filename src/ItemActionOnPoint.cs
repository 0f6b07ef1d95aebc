/*
 * An IChessmanAction with no behaviour. It cannot be played, reports 0 SP and no icon, title or
 * points, ignores step callbacks, and its confirm coroutine yields once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemActionOnPoint : ChessmanComponent, IChessmanAction
{
	public string iconSpriteName()
	{
		return null;
	}
	
	public int actionSP()
	{
		return 0;
	}

	public SkillIcon.SkillType skillType()
	{
		return SkillIcon.SkillType.Proactive;
	}
	
	public bool canPlay()
	{
		return false;
	}
	
	public bool isUltimate()
	{
		return false;
	}
	
	public string getDungeonSkillTitle()
	{
		return null;
	}
	
	public void onEnterStep(Step sender)
	{
		// do nothing
	}
	
	public void onLeaveStep(Step nextStep)
	{
		// do nothing
	}
	
	public void onQuitStep()
	{
		// do nothing
	}
	
	/// <summary>
	/// Finishes after a single null yield, so a caller awaiting it resumes on the next frame.
	/// </summary>
	public IEnumerator onConfirmPoint(Vector3 placeOn)
	{
		yield return null;
	}
	
	public List<Vector3> getValidPoints()
	{
		return null;
	}
}
