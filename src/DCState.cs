/// <summary>
/// Game-play states announced through NotificationCenter; each name's ToString() is the
/// notification name (Constants.HeroIdleEventName and the others).
/// </summary>
public enum DCState {
	heroIdle,
	dungeonStart,
	battleStart,
	endOfBattleStart
}
