using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalnoRex;
using GalnoRex.Content;
using RSG;

namespace CalvaVan.Common
{
    /// <summary>
    /// Plays an episode as a linked chain of sequence items, records the sword picked at each
    /// choice point, and reports the result to the backend once the last item finishes.
    /// </summary>
    public class EpisodeVideo : IVideoDescription, IContentItem
    {
        private const string _videoType = "video";
        private const string _choiceType = "choice";

        private readonly BackendService _backendService;
        private readonly Signals.EpisodeVideoViewedSignal.Trigger _viewedTrigger;
        private readonly Signals.EpisodeVideoStartedSignal.Trigger _startedTrigger;
        private readonly Signals.EpisodeVideoStoppedSignal.Trigger _stoppedTrigger;

        public sealed class Factory
        {
            private const string _videoType = "video";
            private const string _choiceType = "choice";

            private readonly BackendService _backendService;
            private readonly VideoPlayer _videoPlayer;
            private readonly Signals.EpisodeVideoViewedSignal.Trigger _viewedTrigger;
            private readonly Signals.EpisodeVideoStartedSignal.Trigger _startedTrigger;
            private readonly Signals.EpisodeVideoStoppedSignal.Trigger _stoppedTrigger;

            public Factory(BackendService backendService, VideoPlayer videoPlayer,
                           Signals.EpisodeVideoViewedSignal.Trigger viewedTrigger,
                           Signals.EpisodeVideoStartedSignal.Trigger startedTrigger,
                           Signals.EpisodeVideoStoppedSignal.Trigger stoppedTrigger)
            {
                _backendService = backendService;
                _videoPlayer = videoPlayer;
                _viewedTrigger = viewedTrigger;
                _startedTrigger = startedTrigger;
                _stoppedTrigger = stoppedTrigger;
            }

            /// <summary>
            /// Builds the chain back to front so each item can be given its already-built
            /// successor; for parts [video A, choice, video B] B is built first, then the choice
            /// pointing at B, then A pointing at the choice. Parts of any other type are skipped.
            /// </summary>
            public EpisodeVideo Create(VideoVO vo)
            {
                IVideoSequenceItem sequenceItem = null;

                // The parts should be created in reserve order when connecting all parts
                for (var i = vo.parts.Count - 1; i >= 0; i--)
                {
                    var part = vo.parts[i];

                    if (part.type == _videoType)
                    {
                        sequenceItem = CreateVideoSequence(part, sequenceItem);
                    }
                    else if (part.type == _choiceType)
                    {
                        sequenceItem = CreateChoice(part, sequenceItem);
                    }
                }

                return new EpisodeVideo(sequenceItem, 
                                        vo, 
                                        _viewedTrigger, 
                                        _startedTrigger, 
                                        _stoppedTrigger,
                                        _backendService);
            }

            private VideoSequenceItem CreateVideoSequence(string videoUrl, IVideoSequenceItem nextItem = null)
            {
                return new VideoSequenceItem(videoUrl, _videoPlayer, nextItem);
            }

            private VideoSequenceItem CreateVideoSequence(VideoVO.Part part, IVideoSequenceItem nextItem = null)
            {
                return CreateVideoSequence(part.videoUrl, nextItem);
            }

            /// <summary>
            /// Assumes at least two choices per choice part; any beyond the second are ignored.
            /// Both branches continue into the same next item, so the chain merges again after the
            /// choice.
            /// </summary>
            private VideoSequenceChoice CreateChoice(VideoVO.Part part, IVideoSequenceItem nextItem = null)
            {
                VideoVO.Choice choice1 = part.choices[0];
                VideoVO.Choice choice2 = part.choices[1];

                VideoSequenceItem choice1Sequence = CreateVideoSequence(choice1.videoUrl, nextItem);
                VideoSequenceItem choice2Sequence = CreateVideoSequence(choice2.videoUrl, nextItem);

                return new VideoSequenceChoice(choice1.sword_id, 
                                               choice2.sword_id, 
                                               choice1Sequence, 
                                               choice2Sequence,
                                               part.videoUrl,
                                               _videoPlayer);
            }
        }

        private readonly IVideoSequenceItem _startItem;
        private List<uint> _swordChoices = new List<uint>();

        private Promise _completedPromise;
        private VideoVO _vo;

        public readonly uint[] RelatedSwords;

        public EpisodeVideo(IVideoSequenceItem startItem, 
                            VideoVO vo, 
                            Signals.EpisodeVideoViewedSignal.Trigger viewedTrigger,
                            Signals.EpisodeVideoStartedSignal.Trigger startedTrigger,
                            Signals.EpisodeVideoStoppedSignal.Trigger stoppedTrigger,
                            BackendService backendService)
        {
            _startItem = startItem;
            _vo = vo;
            _viewedTrigger = viewedTrigger;
            _backendService = backendService;
            _startedTrigger = startedTrigger;
            _stoppedTrigger = stoppedTrigger;

            // Lists every sword offered at any choice point, in part order, including both options
            // of each choice.
            RelatedSwords = _vo.parts.Where(part => part.type.Equals(_choiceType))
                               .SelectMany(p => p.choices)
                               .Select(p => p.sword_id).ToArray();

            // Runs last so the validity flag reflects the parts this video was built from.
            Validate(_vo.parts);
        }

        public uint Id { get { return _vo.id; } }
        public bool Locked { get { return _vo.locked; } }
        public string Title { get { return _vo.name; } }
        public string Description { get { return _vo.description; } }
        public string ThumbnailUrl { get { return _vo.image; } }
        public int Season { get { return _vo.season; } }
        public int Episode { get { return _vo.episode; } }
        public bool IsValid { get; set; }

        public List<VideoVO.RewardCombination> RewardCombinations { get { return _vo.rewards_combinations; } }

        /// <summary>
        /// Each call replaces the completion promise and clears earlier choices, so a replay starts
        /// from an empty record.
        /// </summary>
        public IPromise Play()
        {
            _completedPromise = new Promise();
            _swordChoices.Clear();
            _startedTrigger.Fire(this);
            _startItem.Start()
                .Catch((exception) =>
                {
                    // A failure in the first item only fires the stopped signal; the returned
                    // promise is then never resolved or rejected.
                    HandleVideoStopped();
                })
                .Done(videoArgs => HandleSequenceCompleted(_startItem, videoArgs));

            return _completedPromise;
        }

        private void HandleVideoStopped()
        {
            _stoppedTrigger.Fire(this);
        }

        /// <summary>
        /// Invalid only when a plain video part has no url; choice parts and their branch urls are
        /// not checked.
        /// </summary>
        private void Validate(List<VideoVO.Part> parts)
        {
            IsValid = true;
            foreach (var part in parts)
            {
                if (part.type.Equals(_videoType) && string.IsNullOrEmpty(part.videoUrl))
                {
                    IsValid = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Walks the chain one item at a time by recursion. Items that report no arguments add no
        /// sword, so the recorded list holds only choices actually made.
        /// </summary>
        private void HandleSequenceCompleted(IVideoSequenceItem item, VideoSequenceArgs videoArgs)
        {
            if (videoArgs != null)
            {
                _swordChoices.Add(videoArgs.SwordId);
            }

            if (item.HasNextItem)
            {
                // Failures after the first item have no catch here, so a stop mid-sequence fires
                // no stopped signal.
                item.NextItem.Start().Done(args => HandleSequenceCompleted(item.NextItem, args));
            }
            else
            {
                // The story is sent to the backend before the viewed signal and before the
                // caller's promise resolves.
                _backendService.StoryCreate(_vo.id, _swordChoices.ToArray());
                _viewedTrigger.Fire(this);
                _completedPromise.Resolve();
            }
        }

        /// <summary>
        /// Lists one numbered line per item along the next-item chain; fails if the start item is
        /// null, as when no parts were built.
        /// </summary>
        public override string ToString()
        {
            var str = new StringBuilder();

            var item = _startItem;
            var idx = 1;
            do
            {
                str.AppendFormat("{0} {1}\n", idx, item.ToString());

                item = item.NextItem;
                idx++;

            } while (item != null);

            return str.ToString();
        }
    }
}
