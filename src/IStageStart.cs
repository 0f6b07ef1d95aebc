/// <summary>
/// Marks a chessman component that answers ChessmanComponent.Type.StageStart events.
/// </summary>
public interface IStageStart {
}
