/*
 * Wraps a JobVO as a content item and exposes its fields read-only. It adds local state: a
 * validity flag, a sort index, a random sort value and the time the job was completed in this
 * session.
 */
using System;
using System.Collections.Generic;
using GalnoRex;
using GalnoRex.Content;

public sealed class PlayerJob : IContentItem
{
    private readonly JobVO _vo;
    private readonly int _sortFudge;
    private readonly int _sortIndex;

    public uint Id { get { return _vo.id; } }
    public bool Locked { get { return _vo.locked; } }
    public string Name { get { return _vo.name; } }
    public string Description { get { return _vo.description; } }
    public string ImageUrl { get { return _vo.image; } }
    public int TotalTasks { get { return _vo.tasks.Count; } }
    public uint QuestGiver { get { return _vo.questGiver; } }
    /// <summary>
    /// Fixed at 1; the value object's data is not consulted.
    /// </summary>
    public int RequiredLevel { get { return 1; } }
    public bool IsTutorialJob { get { return _vo.available_in_tutorial; } }
    public List<JobVO.Task> Tasks { get { return _vo.tasks; } }
    public List<RewardVO> Rewards { get { return _vo.rewards; } }

    public bool IsValid { get; set; }

    public int SortIndex { get { return _sortIndex; } }

    public int SortFudge { get { return _sortFudge; } }

    /// <summary>
    /// Stays 0 until PlayerJobController.CompleteJob stamps it with Time.time.
    /// </summary>
    public float SessionCompleteTime { get; set; }

    public PlayerJob(JobVO vo, int sortIndex)
    {
        _vo = vo;
        IsValid = true;
        SessionCompleteTime = 0;

        _sortIndex = sortIndex;
        // Drawn once per instance, so it stays fixed for the object's lifetime but differs between
        // instances.
        _sortFudge = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
    }
}
