/*
 * Wraps a TimeGameVO as a content item for the for-hire job list, adding client-side timing and
 * sort data. AdventureJobController sets TimeFinished from the server's remaining duration, and
 * TimeRemaining counts down against Time.time.
 */
using System.Collections.Generic;
using GalnoRex.Content;
using UnityEngine;


namespace Common.Content
{
    public sealed class AdventureJob : IContentItem
    {
        private readonly int _sortFudge;
        private readonly TimeGameVO _vo;
        private readonly int _sortIndex;

        public AdventureJob(TimeGameVO vo, int sortIndex)
        {
            _vo = vo;
            SessionCompleteTime = 0;
            _sortIndex = sortIndex;
            // Drawn once per instance; with int bounds, Random.Range never returns int.MaxValue.
            _sortFudge = Random.Range(int.MinValue, int.MaxValue);
        }

        public uint Id
        {
            get { return _vo.id; }
        }

        public bool Locked
        {
            get { return _vo.locked; }
        }

        public string Name
        {
            get { return _vo.name; }
        }

        public string Description
        {
            get { return _vo.description; }
        }

        public int Duration
        {
            get { return _vo.duration; }
        }

        public float TimeRemaining
        {
            // Example: TimeFinished 130 at Time.time 100 gives 30. The value goes negative after
            // finishing, and also while TimeFinished is still 0.
            get { return TimeFinished - Time.time; }
        }

        public float TimeFinished { get; set; }

        public string BackgroundImage
        {
            get { return _vo.image; }
        }

        public List<RewardVO> Rewards
        {
            get { return _vo.rewards; }
        }

        public int SortIndex
        {
            get { return _sortIndex; }
        }

        public int SortFudge
        {
            get { return _sortFudge; }
        }

        /// <summary>
        /// Set to Time.time when CompleteJob succeeds; stays 0 until then.
        /// </summary>
        public float SessionCompleteTime {
            get;
            set;
        }
    }
}
