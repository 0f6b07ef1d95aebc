/// <summary>
/// Friend-invite error codes of the server, as ints for ServerConnection.MatchErrorCode; the same
/// values as RelationshipPostman.ErrorCode's Send codes.
/// </summary>
public static class ServerErrorCode {
	public const int ftg60302 = 60302; // target player not found
	public const int ftg60303 = 60303; // target is the player self
	public const int ftg60304 = 60304; // target's friend list is full
	public const int ftg60305 = 60305; // already friends
}
