/*
 * A UI event handler for a chessman on the battlefield. The first press finds, or adds, a
 * StepBattleinfo on the pressed object. A later click starts that step for the chessman, and a
 * long press opens the detail panel for it.
 */
using UnityEngine;

using Nomads;

public class UEHBattlefieldChessman : IUIEventHandler
{
	protected Chessman _chessman;
	protected StepBattleinfo _step;
	
	public UEHBattlefieldChessman() {
	}
	
	public UEHBattlefieldChessman(Chessman chessman) {
		_chessman = chessman;
	}
			
	public void onClick(GameObject o) {
		// A click with no earlier press does nothing, because the step is only fetched on press.
		if (_step == null) return;
		_step.init(_chessman);
		GamePlayManager.instance.stepController.beginStep(_step);
	}
	
	public virtual void onPress(GameObject o, bool isDown) {
		if (isDown && _step == null) {
			_step = o.GetComponent<StepBattleinfo>();
			if (_step == null) {
				_step = o.AddComponent<StepBattleinfo>();
			}
		}
	}
	
	public virtual void onLongPress(GameObject o) {
		GamePlayManager.instance.uiController.detailPanel.showDetail(_chessman);
	}
	
	public void onSelect(GameObject o, bool selected) {
	}
	
	public void onDrag(GameObject o, Vector2 delta) {
	}
	
	public void onDrop(GameObject o, GameObject drop) {
	}
	
	public void willRemove(GameObject o) {
		_chessman = null;
	}
}
