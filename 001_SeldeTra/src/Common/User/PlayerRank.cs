/*
 * Turns experience into a fractional rank through a configured curve, and returns a whole-rank
 * name key plus the progress toward the next rank.
 */
namespace Common.User {
  using System;
  using Zenject;
  using UnityEngine;

  public class PlayerRank {
    private readonly Settings _settings;

    [Inject]
    public PlayerRank(Settings settings) {
      _settings = settings;
    }

    public Info GetRankInfoFromXP(int xp) {
      // The xp value is passed in as the curve's level input; a curve value of 3.4 gives the key
      // player_rank_3.
      float rank = GetRankFromLevel(xp);
      string rankNameKey = GetRankName(Mathf.FloorToInt(rank));
      return new Info() {
        Rank        = rank,
        RankNameKey = rankNameKey,
      };    
    }

    public float GetRankFromLevel(int level) {
      return _settings.LevelToRankCurve.Evaluate(level);
    }

    private string GetRankName(int rank) {
      return "player_rank_" + rank;
    }

    public struct Info {
      public float Rank;
      public float Progress {
        // This is the fractional part of Rank, so 3.4 gives 0.4.
        get { return Rank % 1.0f; }
      }
      public string RankNameKey;
    }

    [Serializable]
    public class Settings {
      public AnimationCurve LevelToRankCurve;
    }
  }
}
