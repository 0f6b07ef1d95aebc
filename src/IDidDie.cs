/// <summary>
/// Marks a chessman component that answers ChessmanComponent.Type.DidDie events.
/// </summary>
public interface IDidDie {
}
