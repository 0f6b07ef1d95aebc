/// <summary>
/// Marks a chessman component that answers ChessmanComponent.Type.DidActivateItem events.
/// </summary>
public interface IDidActivateItem {
}
