/// <summary>
/// Marks whoever applies a component or condition to a chessman: a chessman or an aura.
/// </summary>
public interface IAddonSender {
}
