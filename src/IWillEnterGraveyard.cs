/// <summary>
/// Marks a chessman component that answers ChessmanComponent.Type.WillEnterGraveyard events.
/// </summary>
public interface IWillEnterGraveyard {
}
