/*
 * Answers whether an action may run, and gives the text for the dialog shown when it cannot.
 */
using UnityEngine;

public interface ICanDoAction {
	bool canDoAction();
	string descriptionForCannotPlayDialog();
}
