/// <summary>
/// Marks a chessman component that answers ChessmanComponent.Type.DidEnterBattlefield events.
/// </summary>
public interface IDidEnterBattlefield {
}
