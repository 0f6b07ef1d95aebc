/// <summary>
/// UIToggle group numbers of the radio dialogs.
/// </summary>
public static class DCRadioGroup {
	public enum Group {
		/// <summary>
		/// The sorting radio dialog; its toggles are named by the sorting enum's integer value.
		/// </summary>
		Sorting = 1
	}
}
