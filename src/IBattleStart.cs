/// <summary>
/// Marks a chessman component that answers ChessmanComponent.Type.BattleStart events.
/// </summary>
public interface IBattleStart {
}
