/*
 * Keeps a chain of active Step objects. A start step quits and clears the whole chain before it is
 * added; any other step is first passed to the current last step's leave and then appended. enter
 * is called after the step is added. When a press is released on an object without a Step
 * component, including presses that fall through to this object, the chain is broken.
 */
using UnityEngine;
using System.Collections.Generic;

public class StepController : DCBase {

	private List<Step> steps;

	public List<Step> getSteps(){
		return steps;
	}

	public void beginStep(Step step){
		if (step == null){
			Debug.LogError("[StepController][beginStep] step cannot be null");
			return;
		}
		if (step.isStart()){
			breakSteps();
		}
		addStep(step);
		step.enter();
	}

	public void breakSteps(){
		if (steps.Count > 0){
			for (int i=0; i<steps.Count; i++){
				steps[i].quit();
			}
			steps.Clear();
		}
	}

	private void addStep(Step step){
		Step currentStep = getCurrentStep();
		if (currentStep != null && !step.isStart()) currentStep.leave(step);
		steps.Add (step);
	}

	private Step getCurrentStep(){
		// Returns null before Start has created the list and when the chain is empty.
		if (steps != null && steps.Count > 0) return steps[steps.Count-1];
		return null;
	}

	void Start () {
		steps = new List<Step>();
		initEventBinding();
	}

	#region # Deactive Last Step #

	private void initEventBinding(){
		UICamera.fallThrough = gameObject;
		UICamera.onPress += handlePress;
	}

	void OnDestroy(){
		unbind();
	}

	private void unbind(){
		UICamera.onPress -= handlePress;
	}

	public void unbindLoseFocusEvent(){
		unbind();
	}

	public void revertLoseFocusEvent(){
		UICamera.onPress += handlePress;
	}

	private void handlePress(GameObject o, bool state){
		if (state == false) {
			GameObject displayOne = UICamera.currentTouch.pressed;

			Step step = displayOne.GetComponent<Step>();
			if (step == null ){
				// The cancel sound plays only when the released object has no collider.
				if (displayOne.GetComponent<Collider>() == null) GamePlayManager.instance.playCancelSound();
				breakSteps();
			}
		}
	}

	#endregion


}
