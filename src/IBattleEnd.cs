/// <summary>
/// Marks a chessman component that answers ChessmanComponent.Type.BattleEnd events.
/// </summary>
public interface IBattleEnd {
}
