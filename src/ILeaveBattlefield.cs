/// <summary>
/// Marks a chessman component that answers ChessmanComponent.Type.LeaveBattlefield events.
/// </summary>
public interface ILeaveBattlefield {
}
