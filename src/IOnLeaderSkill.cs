/// <summary>
/// Marks a chessman component that answers ChessmanComponent.Type.OnLeaderSkill events.
/// </summary>
public interface IOnLeaderSkill {
}
