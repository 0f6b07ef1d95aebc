/// <summary>
/// Marks a condition of the Poison category (Condition.Category.Poison).
/// </summary>
public interface IPoison {
}
