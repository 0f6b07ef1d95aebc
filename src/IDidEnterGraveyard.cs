/// <summary>
/// Marks a chessman component that answers ChessmanComponent.Type.DidEnterGraveyard events.
/// </summary>
public interface IDidEnterGraveyard {
}
