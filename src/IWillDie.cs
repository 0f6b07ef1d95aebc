/// <summary>
/// Marks a chessman component that answers ChessmanComponent.Type.WillDie events.
/// </summary>
public interface IWillDie {
}
