/*
 * Base effect object used by ActionOnPoint-style actions. init stores the chessman and the owning
 * action for subclasses to use. Every virtual default describes an action that cannot be played:
 * no title, icon or points, SP -1, canDoAction false, and a confirm that finishes after one frame.
 * isSkillAction is derived from the chessman type and getActionType. OnDestroy drops both
 * references.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ComponentImplement : DCScriptBase, IComponentImplement
{
	protected Chessman _chessman;
	protected IChessmanAction _action;
	
	public virtual void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		_chessman = chessman;
		_action = action;
	}
	
	public virtual string getBattleTitle()
	{
		return null;
	}
	
	public virtual string getBattleDescription()
	{
		return null;
	}
	
	public virtual string getIconSpriteName()
	{
		return null;
	}
	
	public virtual int getActionSP()
	{
		return -1;
	}
	
	public virtual SkillIcon.SkillType getActionType()
	{
		return SkillIcon.SkillType.Proactive;
	}
	
	public virtual bool canDoAction()
	{
		return false;
	}
	
	public virtual List<Vector3> getValidPoints()
	{
		return null;
	}
	
	public virtual List<Vector3> getActionArea(Vector3 fromPoint)
	{
		return null;
	}
	
	public virtual string descriptionForCannotPlayDialog()
	{
		return string.Empty;
	}
	
	public virtual IEnumerator onConfirmPoint(Vector3 placeOn)
	{
		yield return null;
	}
	
	/// <summary>
	/// True only for a leader whose action type is Proactive. ActionOnPoint uses it to decide
	/// whether to fire the OnLeaderSkill event.
	/// </summary>
	public bool isSkillAction()
	{
		if (_chessman.type == Chessman.ChessmanType.Leader && getActionType() == SkillIcon.SkillType.Proactive)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Unity calls this when the ScriptableObject is destroyed; the stored references are released
	/// then.
	/// </summary>
	protected void OnDestroy()
	{
		_chessman = null;
		_action = null;
	}
}
