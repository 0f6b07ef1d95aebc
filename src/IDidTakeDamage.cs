/// <summary>
/// Marks a chessman component that answers ChessmanComponent.Type.DidTakeDamage events.
/// </summary>
public interface IDidTakeDamage {
}
