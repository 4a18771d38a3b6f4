/*
 * A branching step in a video sequence that pairs two sword ids with the item each leads to. Start
 * hands this object to the video player to show the choice and returns a pending promise.
 * MakeChoice, called once a sword is picked, records the matching option's item as NextItem and
 * resolves that promise with the sword id. HasNextItem is fixed true, though NextItem stays null
 * until MakeChoice runs.
 */
using System.Linq;
using CalvaVan;
using CalvaVan.Sword;
using RSG;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CalvaVan.Common {
    public class VideoSequenceChoice : IVideoSequenceItem
    {
        private readonly Option[] _options;
        private Promise<VideoSequenceArgs> _completionPromise;
        private VideoPlayer _videoPlayer;
        private string _videoUrl;

        public VideoSequenceChoice(uint swordIdA, uint swordidB,
            IVideoSequenceItem itemA, IVideoSequenceItem itemB,
            string videoUrl,
            VideoPlayer videoPlayer) {
            _videoUrl = videoUrl;
            _options = new Option[]{
                new Option(swordIdA, itemA), 
                new Option(swordidB, itemB)
            };
            _videoPlayer = videoPlayer;
        }

        public sealed class Option {
            public readonly uint SwordId;
            public readonly IVideoSequenceItem NextItem;

            public Option(uint swordId, IVideoSequenceItem nextItem) {
                SwordId = swordId;
                NextItem = nextItem;
            }
        }

        public Option OptionA => _options[0];

        public Option OptionB => _options[1];

        public bool HasNextItem => true;

        public IVideoSequenceItem NextItem { get; private set; }

        public string VideoUrl => _videoUrl;

        public IPromise<VideoSequenceArgs> Start() {
            _completionPromise = new Promise<VideoSequenceArgs>();
            _videoPlayer.ShowChoice(this);

            return _completionPromise;
        }

        /// <summary>
        /// Must come after Start, which creates the promise resolved here; each Start replaces it,
        /// so only the latest one is resolved.
        /// </summary>
        public void MakeChoice(Sword sword) {
            // First throws InvalidOperationException if the sword's id matches neither option;
            // with equal ids, option A wins.
            NextItem = _options.First(c => c.SwordId == sword.Id).NextItem;
            Debug.LogFormat("Chose {0}!", sword.Name);
            _completionPromise.Resolve(new VideoSequenceArgs()
            {
                SwordId = sword.Id
            });
        }

        public override string ToString() {
            return string.Format("Choice {0} or {1}", OptionA.SwordId, OptionB.SwordId);
        }
    }
}
