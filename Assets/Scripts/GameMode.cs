/// <summary>
/// Game modes. GobberAchievements.LeaderboardID indexes its rows by value - 1, row 0 being expert.
/// </summary>
public enum GameMode
{
    Expert = 1, Easy = 2
}
