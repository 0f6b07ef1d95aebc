/*
 * A flag marker whose style setter picks the sprite and depth; UI events go to the handler that
 * setHandler passes to eventProxy.
 */
using UnityEngine;

public class GamePlayFlag : DCBase {
	public enum Style {
		Enable = 0,
		Action = 1,
		Confirm = 2,
		Sacrifice = 3,
		SacrificeSelected = 4,
	}

	public UISprite sprite;
	public DCUIEventHandler eventProxy;
	public Vector3 point;

	Style _style;

	public Style style {
		get {
			return _style;
		}
		
		set {
			_style = value;
			changeStyle(_style);
		}
	}

	private void changeStyle(Style style) {
		// Depth is reset to 50 on every change, so only Confirm draws at 51, above the other
		// flags.
		sprite.depth = 50;
		switch (style) {
		case Style.Action:
			sprite.spriteName = "action flag";
			break;
			
		case Style.Confirm:
			sprite.spriteName = "confirm flag";
			sprite.depth++;
			break;
			
		case Style.Sacrifice:
			sprite.spriteName = "unselect flag";
			break;
			
		case Style.SacrificeSelected:
			sprite.spriteName = "selected flag";
			break;	
			
		default:
			sprite.spriteName = "enable flag";
			break;
		}
	}

	public void setHandler(IUIEventHandler handler) {
		eventProxy.setHandler(handler);
	}
}
