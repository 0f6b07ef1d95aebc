/*
 * One team member slot in an edit grid of five columns with 88-unit cells. moveTo places the
 * member at its slot, either with a tween or instantly. The two effects clone the chessman as a
 * temporary overlay that tweens and then destroys itself.
 */
using UnityEngine;

public class TeamMemberInEdit : DCBase
{
	const int column = 5;
	const float size = 88f;
	const float half = size / 2;

	public DisplayChessman chessman;
	public int index;

	void Start()
	{
		chessman.resize88();
	}

	public void moveTo(int newIndex, float duration, float delay)
	{
		index = newIndex;

		// Computes the cell centre from the index. For example, index 7 is column 2, row 1, giving
		// (220, -132), with rows going down as negative y.
		float posX = index % column * size + half;
		float posY = (index / column * size + half) * -1;
		Vector3 targetPos = new Vector3(posX, posY);

		if (duration > 0)
		{
			TweenPosition tweenPos = DCTweenPosition.Begin(gameObject, duration, targetPos);
			tweenPos.delay = delay;
			tweenPos.method = UITweener.Method.EaseInOut;

			// When the tween ends, the chessman depth is set to 4. The handler runs once, and the
			// null check covers a chessman that has since been destroyed.
			EventDelegate.Add(tweenPos.onFinished, delegate()
			{
				if (chessman != null)
				{
					chessman.setBaseDepth(4);
				}
			}, true);
		}
		else
		{
			// Stops any running position tween so it cannot move the object away from the snapped
			// position.
			TweenPosition tweenPos = this.GetComponent<TweenPosition>();
			if (tweenPos != null)
			{
				tweenPos.enabled = false;
			}
			transform.localPosition = targetPos;

			chessman.handLayout();
		}
	}

	public void unselectEffect ()
	{
		float duration = 0.3f;

		// The clone's collider is disabled. The unselect effect grows from 1 to 2 while fading out
		// at depth 300, then is destroyed.
		GameObject effect = Instantiate<GameObject>(chessman.gameObject);
		effect.GetComponent<Collider>().enabled = false;
		effect.transform.parent = chessman.transform.parent;
		effect.transform.localPosition = chessman.transform.localPosition;
		effect.transform.localScale = Vector3.one;
		effect.AddComponent<UIWidget>();
		effect.GetComponent<DisplayChessman>().setBaseDepth(300);

		DCTweenAlpha.Begin(effect, duration, 0);
		TweenScale tweenSca = DCTweenScale.Begin(effect, duration, Vector3.one * 2f);
		EventDelegate.Add(tweenSca.onFinished, delegate()
		{
			Destroy(effect);
		}, true);
	}

	public void selectEffect ()
	{
		float duration = 0.3f;

		// The reverse of the unselect effect: it starts at double size with alpha 0 and shrinks to
		// normal while fading in at depth 500, then is destroyed.
		GameObject effect = Instantiate<GameObject>(chessman.gameObject);
		effect.GetComponent<Collider>().enabled = false;
		effect.transform.parent = chessman.transform.parent;
		effect.transform.localPosition = chessman.transform.localPosition;
		effect.transform.localScale = Vector3.one * 2f;
		UIWidget widget = effect.AddComponent<UIWidget>();
		widget.alpha = 0f;
		effect.GetComponent<DisplayChessman>().setBaseDepth(500);

		DCTweenAlpha.Begin(effect, duration, 1);
		TweenScale tweenSca = DCTweenScale.Begin(effect, duration, Vector3.one);
		EventDelegate.Add(tweenSca.onFinished, delegate()
		{
			Destroy(effect);
		}, true);
	}
}
