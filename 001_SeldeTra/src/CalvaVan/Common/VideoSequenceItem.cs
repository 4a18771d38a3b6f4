/*
 * A plain step in a video sequence: Start plays its URL on the shared video player and, once
 * playback's promise resolves, resolves with null args because no choice is made; NextItem, fixed
 * at construction, links to the following step.
 */
using RSG;
using UnityEngine;

namespace CalvaVan.Common {
    public class VideoSequenceItem : IVideoSequenceItem
    {
        private string _videoUrl;
        private VideoPlayer _videoPlayer;

        public VideoSequenceItem(string videoUrl, VideoPlayer videoPlayer, IVideoSequenceItem nextItem = null) {
            _videoUrl = videoUrl;
            _videoPlayer = videoPlayer;
            NextItem = nextItem;
        }

        public bool HasNextItem => NextItem != null;

        public IVideoSequenceItem NextItem { get; private set; }

        public IPromise<VideoSequenceArgs> Start() {
            return _videoPlayer.Play(_videoUrl).Then(() =>
            {
                return Promise<VideoSequenceArgs>.Resolved(null);
            });

        }

        public override string ToString() {
            return string.Format("Video {0} => {1}", _videoUrl, NextItem);
        }
    }
}
