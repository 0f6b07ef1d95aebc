/// <summary>
/// Reports whether the implementer is elite.
/// </summary>
public interface IIsElite
{
	bool isElite();
}
