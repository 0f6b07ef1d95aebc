/*
 * Enables or disables a lobby button and greys its sprites while it is disabled, using the
 * UIButton when one is present and the collider otherwise.
 */
using UnityEngine;

public class LobbyButton : DCBase {

	public UIWidget[] childSprites;
	public UIButton uiButton;

	void Start () {
		uiButton = GetComponent<UIButton>();
	}

	public bool isEnabled{
		get{ 
			if (uiButton != null) return uiButton.isEnabled;
			return GetComponent<Collider>().enabled;
		}
		set{ 
			// Acts only on a real change, reading the current state through the getter, so
			// repeated sets with the same value don't recolor.
			if (isEnabled != value){
				if (uiButton != null) uiButton.isEnabled = value;
				else GetComponent<Collider>().enabled = value;

				setState( value ? State.Normal : State.Disabled );
			}
		}
	}

	public enum State{
		Normal,
		Disabled
	}

	void setState(State state){
		switch (state) {
		case State.Normal:
			setSpriteColor(Color.white);
			break;
		case State.Disabled:
			setSpriteColor(Color.grey);
			break;
		default:
			setSpriteColor(Color.white);
			break;
		}
	}

	private void setSpriteColor(Color color){
		// The button's own UISprite is tinted only when there is no UIButton; child sprites are
		// tinted either way.
		if (uiButton == null){
			UISprite bg = GetComponent<UISprite>();
			if (bg != null) bg.color = color;
		}
		if (childSprites != null){
			for (int i=0; i<childSprites.Length; i++) childSprites[i].color = color;
		}
	}

}
