/// <summary>
/// Abstract base whose subclasses supply a DungeonData through getDungeonData.
/// </summary>
public abstract class DungeonDataPostman : DCBase {
    public abstract DungeonData getDungeonData();
}
