/*
 * Asset holding tiers of level, duration and power-ups, looked up by level.
 */
using UnityEngine;
using SeldeTra.BigBroccoliBashApp;
using System.Collections.Generic;

public class LorviVoTiers : ScriptableObject {

    [SerializeField] List<LorviVoTier> _tiers = new List<LorviVoTier>();

    /// <summary>
    /// Returns the last tier whose Level is at most level, assuming ascending order, and a level
    /// below the first tier still gets the first. For example, levels 0, 5 and 10 with level 7 give
    /// the 5 tier. An empty list throws.
    /// </summary>
    public LorviVoTier GetTier(int level) {
        LorviVoTier previousTier = _tiers[0];
        for (int i = 0; i < _tiers.Count; i++) {
            if (_tiers[i].Level > level) {
                return previousTier;
            }
            previousTier = _tiers[i];
        }
        return previousTier;
    }
}

[System.Serializable]
public class LorviVoTier {

    public int Level { get { return _level; } }
    public int Duration { get { return _duration; } }
    public List<LorviVoItem> PowerUps { get { return _powerUps; } }

    [SerializeField] int _level;
    [SerializeField] int _duration;
    [SerializeField] List<LorviVoItem> _powerUps = new List<LorviVoItem>(4);
}
