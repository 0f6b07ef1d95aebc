/*
 * While active it registers for DidDie events. When its own chessman is the sender it yields one
 * frame, and it applies no other effect.
 */
using System.Collections;

public class DidDieTest : ChessmanComponent, IDidDie
{
	public override void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		if (e.sender as Chessman == _chessman)
		{
			yield return null;
		}
	}

	protected override void _activate()
	{
		GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.DidDie, this);
	}

	protected override void _deactivate()
	{
		GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.DidDie, this);
	}
}
