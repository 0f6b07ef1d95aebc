using UnityEngine;

/// <summary>
/// Base for one input step; StepController calls enter, leave and quit in order.
/// </summary>
public class Step : DCBase {

	public virtual string stepName(){
		return "step";
	}

	/// <summary>
	/// A start step clears every earlier step before it is added.
	/// </summary>
	public virtual bool isStart(){
		return false;
	}

	//on start
	public virtual void enter(){
	
	}

	//one step exit, next step enter
	public virtual void leave(Step nextStep){

	}

	//one step completely finished
	public virtual void quit(){
	
	}
	
}
