/*
 * Fixes an id string for each of five achievements and one leaderboard, and forwards every unlock
 * and score to the platform returned by Multiplayer.Room(). The platform is looked up on each
 * call, so whichever one the room holds at that moment receives it.
 */
namespace Racing
{
/// <summary>
/// The game's achievements and leaderboard, reported to the platform that Multiplayer.Room() holds.
/// </summary>
public static class Achievements
{
	public const string Distance10k = "achievement_distance_10k";
	public const string Distance50k = "achievement_distance_50k";
	public const string FirstWin = "achievement_first_win";
	public const string Wins5 = "achievement_wins_5";
	public const string Wins25 = "achievement_wins_25";
	public const string HighScores = "leaderboard_high_scores";

	public static void UnlockDistance10k()
	{
		Achievements.Unlock(Achievements.Distance10k);
	}

	public static void UnlockDistance50k()
	{
		Achievements.Unlock(Achievements.Distance50k);
	}

	public static void UnlockFirstWin()
	{
		Achievements.Unlock(Achievements.FirstWin);
	}

	public static void UnlockWins5()
	{
		Achievements.Unlock(Achievements.Wins5);
	}

	public static void UnlockWins25()
	{
		Achievements.Unlock(Achievements.Wins25);
	}

	public static void ReportScore(long score)
	{
		// Every score goes to the one HighScores leaderboard.
		Multiplayer.Room().ReportScore(Achievements.HighScores, score);
	}

	static void Unlock(string achievementId)
	{
		// Each unlock passes OnUnlocked as its callback.
		Multiplayer.Room().UnlockAchievement(achievementId, Achievements.OnUnlocked);
	}

	static void OnUnlocked(bool success) { }
}
}
