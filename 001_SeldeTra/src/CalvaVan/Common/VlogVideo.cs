using GalnoRex;
using GalnoRex.Content;
using CalvaVan.Common.Signals;
using CalvaVan.Sword;
using RSG;
using UnityEngine;

namespace CalvaVan.Common {
    /// <summary>
    /// Wraps a backend character video as a playable one-clip sequence and reports start, stop and
    /// completion.
    /// </summary>
    public class VlogVideo : IVideoDescription, IContentItem {
        public class Factory
        {
            private VlogVideoViewedSignal.Trigger _viewedTrigger;
            private VlogVideoStartedSignal.Trigger _startedTrigger;
            private VlogVideoStoppedSignal.Trigger _stoppedTrigger;
            private VideoPlayer _videoPlayer;

            private readonly BackendService _backendService;

            public Factory(VlogVideoViewedSignal.Trigger viewedTrigger,
                VlogVideoStartedSignal.Trigger startedTrigger,
                VideoPlayer videoPlayer, VlogVideoStoppedSignal.Trigger stoppedTrigger,
                BackendService backendService) {
                _startedTrigger = startedTrigger;
                _viewedTrigger = viewedTrigger;
                _videoPlayer = videoPlayer;
                _stoppedTrigger = stoppedTrigger;
                _backendService = backendService;
            }

            /// <summary>
            /// Each created vlog is a single clip with no next item, so completing that clip
            /// completes the vlog.
            /// </summary>
            public VlogVideo Create(CharacterVideoVO vo) {
                var item = new VideoSequenceItem(vo.url, _videoPlayer);
                return new VlogVideo(item, vo, 
                    _viewedTrigger, _startedTrigger, _stoppedTrigger, _backendService);
            }
        }
            

        private readonly IVideoSequenceItem _startItem;
        private readonly CharacterVideoVO _characterVideoVO;
        private readonly VlogVideoViewedSignal.Trigger _viewedTrigger;
        private readonly VlogVideoStartedSignal.Trigger _startedTrigger;
        private readonly BackendService _backendService;
        private VlogVideoStoppedSignal.Trigger _stoppedTrigger;

        public VlogVideo(
            IVideoSequenceItem startItem, 
            CharacterVideoVO characterVideoVO,
            VlogVideoViewedSignal.Trigger viewedTrigger,
            VlogVideoStartedSignal.Trigger startedTrigger,
            VlogVideoStoppedSignal.Trigger stoppedTrigger,
            BackendService backendService) {
            _startItem = startItem;
            _characterVideoVO = characterVideoVO;
            _viewedTrigger = viewedTrigger;
            _startedTrigger = startedTrigger;
            _stoppedTrigger = stoppedTrigger;
            _backendService = backendService;
        }

        public uint Id => _characterVideoVO.id;
        public bool Locked => _characterVideoVO.locked;

        public string Title => _characterVideoVO.name;

        public string Description => _characterVideoVO.description;

        public string ThumbnailUrl => _characterVideoVO.image;

        public uint? CharacterId => _characterVideoVO.featuredCharacter;

        /// <summary>
        /// Started fires first. A failure in playback fires Stopped, but Catch turns the failure
        /// into success, so the following Then still runs: the backend watch call and the Viewed
        /// signal fire after a stop as well as after a full play.
        /// </summary>
        public IPromise Play() {
            _startedTrigger.Fire(this);
            return _startItem.Start()
                .Catch(ex =>
                {
                    HandleVlogStopped();
                })
                .Then(args => HandleVlogComplete());
        }

        private void HandleVlogStopped() {
            _stoppedTrigger.Fire(this);
        }

        private IPromise HandleVlogComplete() {
            // Reports the watch to the backend; the result is not awaited, so Viewed fires whether
            // or not the report succeeds.
            _backendService.CharacterVideoWatch(_characterVideoVO.id);
            _viewedTrigger.Fire(this);
            return Promise.Resolved();
        }
    }
}
