/*
 * The component behind an IChessmanAction: init takes the chessman, the action and string
 * parameters, and the component then supplies the icon, SP, type, checks, valid points, area and
 * the confirm enumerator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IComponentImplement {
	void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param);
	string getIconSpriteName();
	int getActionSP();
	SkillIcon.SkillType getActionType();
	bool canDoAction();
	List<Vector3> getValidPoints();
	string descriptionForCannotPlayDialog();
	IEnumerator onConfirmPoint(Vector3 placeOn);
	List<Vector3> getActionArea(Vector3 fromPoint);
}
