/// <summary>
/// Marks a chessman component that answers ChessmanComponent.Type.WillEnterBattlefield events.
/// </summary>
public interface IWillEnterBattlefield {
}
