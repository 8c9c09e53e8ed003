/// <summary>
/// Where achievements and leaderboards keep their state (GobberAchievements implements it).
/// </summary>
public interface AchievementSerializer {
	void SaveInt(string ID, int value);
	int LoadInt(string ID, int defaultValue);
	void SaveFloat(string ID, float value);
	float LoadFloat(string ID, float defaultValue);
	void SaveBool(string ID, bool value);
	bool LoadBool(string ID, bool defaultValue);
	void SaveLong(string ID, long value);
	long LoadLong(string ID, long defaultValue);
}
