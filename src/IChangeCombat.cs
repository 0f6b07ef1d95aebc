/// <summary>
/// Marks a condition of the ChangeCombat category (Condition.Category.ChangeCombat).
/// </summary>
public interface IChangeCombat {
}
