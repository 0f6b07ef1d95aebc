namespace AnimationOrTween
{
	/// <summary>
	/// What should happen when the animation is played.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// Plain entries fire on either state; True and False variants fire only on that state.
		/// </summary>
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}

	/// <summary>
	/// Which direction to animate the tween in.
	/// </summary>

	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 };

	/// <summary>
	/// Whether the target game object will be enabled or disabled after the animation finishes.
	/// </summary>

	public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1 };

	/// <summary>
	/// What to do with the target game object if it's currently disabled.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// Do nothing.
		/// </summary>

		DoNothing = 0,

		/// <summary>
		/// Enable the game object before playing the animation.
		/// </summary>

		EnableThenPlay = 1,

		/// <summary>
		/// Play the animation, ignoring the disabled state of the game object.
		/// </summary>

		IgnoreDisabledState = 2,
	}
}
