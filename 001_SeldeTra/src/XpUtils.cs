/*
 * Converts XP to fractional levels and back: player XP is level^2.24, so level 2 needs 4, and
 * sword XP is 5^(level-1), so level 3 needs 25.
 */
using UnityEngine;

public static class XpUtils {
    public static int XpFromPlayerLevel(float level) {
        return (int)Mathf.Pow(level, 2.24f);
    }

    public static float PlayerLevelFromXp(int xp) {
        return Mathf.Pow(xp, 0.44642857f); //xp^(450/1008)
    }

    public static float PlayerProgressFromXp(int xp) {
        return PlayerLevelFromXp(xp) % 1;
    }

    public static int XpFromSwordLevel(float level) {
        return (int)Mathf.Pow(5, level - 1);
    }

    public static float SwordLevelFromXp(int xp) {
        return Mathf.Log(xp, 5) + 1;
    }

    public static float SwordProgressFromXp(int xp) {
        return SwordLevelFromXp(xp) % 1;
    }
}
