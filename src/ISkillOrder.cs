/*
 * Chooses a SkillOrder from the game manager and string parameters.
 */
using System.Collections.Generic;

public interface ISkillOrder {
	DungeonHeroBehaviorController.SkillOrder getSkillOrder(GamePlayManager gm, Dictionary<string, string> param);
}
