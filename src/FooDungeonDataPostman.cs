/// <summary>
/// Supplies dungeon data whose only strategy entry is named "FooStrategy", building a new
/// DungeonData on each call.
/// </summary>
public class FooDungeonDataPostman : DungeonDataPostman
{
    public override DungeonData getDungeonData()
    {
        DungeonData dd = new DungeonData();
        dd.dungeonStrategy = new DungeonData.StrategyData[1];
        dd.dungeonStrategy[0] = new DungeonData.StrategyData();
        dd.dungeonStrategy[0].name = "FooStrategy";
        return dd;
    }
}
