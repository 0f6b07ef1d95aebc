/// <summary>
/// Lengths of time in seconds, as ints, for turning an age into minutes, hours, days and weeks.
/// </summary>
public static class ConstValue {
	public const int SECONDS_A_MINUTE = 60;
	public const int SECONDS_AN_HOUR = 3600;
	public const int SECONDS_A_DAY = 86400;
	public const int SECONDS_A_WEEK = 604800;
}
