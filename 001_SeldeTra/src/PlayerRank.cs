/*
 * Maps a level to a fractional rank through a serialized animation curve and names ranks from a
 * fixed list. The integer part picks the name and the fraction is progress toward the next rank.
 */
using UnityEngine;

public class PlayerRank
{
	private readonly Settings _settings;
	private string[] _playerRankNames;

	public struct Info
	{
		public float Rank;
		public string RankName;
		public float Progress { get { return Rank % 1; } }
	}

	[System.Serializable]
	public class Settings
	{
		public AnimationCurve LevelToRankCurve;
	}

		public PlayerRank(Settings settings) {
            _settings = settings;
            _playerRankNames = new string[]{"Clueless Noob", "Unpaid Intern", "Lightly Paid Temp", "Spring Chicken", "Neofight", "Slug Scout", "Zapprentice", "Associate Warrior", "Senior Warrior", "Executive Warrior", "Captain of the Lard", "Flyby Knight", "Baron Fruit", "Count Ingdown", "Earl of Sammich", "Marquis of Marquees", "Duke of Squirrels", "4x6 Prince", "King Cobra", "Emperor Penguin"};
        }
	public Info GetRankInfoFromXP(int xp)
	{
		var rank = GetRankFromLevel(xp);

		var info = new Info();
		info.Rank = rank;
		info.RankName = GetRankName(Mathf.FloorToInt(rank));
		return info;
	}

	public string GetRankName(int rank)
	{
		// Ranks are 1-based: rank 1 gives the first name and rank 20 the last, while 0, negatives
		// or 21 and above fall back to "Rank" plus the number, e.g. "Rank21".
		if (rank > 0 && rank <= _playerRankNames.Length)
		{
			return _playerRankNames[rank - 1];
		}
		return string.Format("Rank{0}", rank);
	}

	public float GetRankFromLevel(int level)
	{
		return _settings.LevelToRankCurve.Evaluate(level);
	}
}
