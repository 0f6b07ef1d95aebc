/*
 * Base for components that react to the death of their own chessman. On activation it registers
 * for DidDie and subscribes to the "death animation" notification. When that notification names
 * its chessman, placeDeadFx shows the effect from getDeadFx. When the sender of a DidDie event is
 * its chessman, onReceiveEvent runs the overridable perform and then stops any death effect that
 * is still referenced.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SelfDieListener : ChessmanComponent, IDidDie {
	protected GameObject deadFx;

	public override ChessmanComponent.Type getComponentType()
	{
		return ChessmanComponent.Type.DidDie;
	}

	public override IEnumerator onReceiveEvent (GPEvent e) {
		if (e.type == ChessmanComponent.Type.DidDie) {
			// Casting to object compares references, so only this component's own chessman
			// triggers perform.
			if (e.sender == (object)_chessman) {
				GamePlayManager gm = GamePlayManager.instance;
				yield return gm.StartCoroutine(perform(gm, e));
				if (deadFx != null) {
					yield return gm.StartCoroutine(stopDeadFx(gm));
				}
			}
		}
		yield return null;
	}

	protected override void _activate () {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidDie, this);
		Nomads.NotificationCenter.DefaultCenter().onNotification(
			"death animation", null, new Nomads.NotificationCenter.NotificationHandler(onDeathAnimation));
	}
	
	protected override void _deactivate () {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidDie, this);
		Nomads.NotificationCenter.DefaultCenter().offNotification(
			"death animation", new Nomads.NotificationCenter.NotificationHandler(onDeathAnimation));
	}

	protected bool onDeathAnimation(string notification, object sender, Dictionary<string, object> info) {
		if (info != null && info.ContainsKey("target")) {
			Chessman target = (Chessman)info["target"];
			if (target == _chessman) {
				GamePlayManager gm = GamePlayManager.instance;
				placeDeadFx(gm);
			}
		}
		return true;
	}

	protected virtual void placeDeadFx(GamePlayManager gm) {
		// If an earlier effect is still active, it is hidden before the reference is replaced.
		if (deadFx != null && NGUITools.GetActive(deadFx)) {
			Debug.LogWarning("DeadFx reference is already active");
			NGUITools.SetActiveSelf(deadFx, false);
		}
		deadFx = getDeadFx(gm);
		if (deadFx != null)
			deadFx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
	}

	protected virtual IEnumerator stopDeadFx(GamePlayManager gm) {
		if (deadFx != null) {
			// The particles get 0.5 seconds before they stop. Clearing deadFx afterwards lets
			// onReceiveEvent skip a second stop.
			yield return new WaitForSeconds(.5f);
			deadFx.GetComponent<ParticleSystem>().Stop();
			deadFx = null;
		}
		yield return null;
	}
	
	protected virtual GameObject getDeadFx(GamePlayManager gm) {
		return gm.resourcePool.getNextObject("sky rays");
	}
	
	/// <summary>
	/// Subclasses override this with their death behaviour; the default only yields one frame.
	/// </summary>
	protected virtual IEnumerator perform(GamePlayManager gm, GPEvent e) {
		yield return null;
	}
}
