/// <summary>
/// Stores achievement progress for JSON serialization: tutorial step flags, first-action markers
/// and per-group records for four mission categories.
/// </summary>
public class AchievementData : JsonData<AchievementData> {
	public bool[] tutorial;
	public bool firstLeaderSelected;
	public string firstPoke;
	public bool firstPokeFinished;
	public AchievementData.MissionAchievementData[] mission;
	public AchievementData.MissionAchievementData[] puzzle;
	public AchievementData.MissionAchievementData[] special;
	public AchievementData.MissionAchievementData[] training;

	public AchievementData() {
	}

	/// <summary>
	/// Returns the index of the first false tutorial flag, so {true,false,true} gives 1; a null
	/// array or all-true flags give -1.
	/// </summary>
	public int getNextTutorialIndex() {
		if (tutorial == null) {
			return -1;
		}
		for (int count = tutorial.Length, i = 0; i < count; i++) {
			if (!tutorial[i]) {
				return i;
			}
		}
		return -1;
	}

	public class MissionAchievementData {
		public string groupId;
		public bool allPassed;
		public string[] passed;
		public string[] played;

		public MissionAchievementData() {
		}
	}
}
