/*
 * A scroller cell that shows one vlog's title and downloaded thumbnail, and plays that vlog when
 * PlayVlog is invoked. Zenject builds it through Factory with its VlogVideo. The cell refreshes
 * its content each time it is enabled and releases the thumbnail texture when it is disabled.
 */
using Common.Content;
using Common.Download;
using EnhancedUI.EnhancedScroller;
using SeldeTra.VideoPlayerApp;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.VideosApp
{
    public class VlogListItemView : EnhancedScrollerCellView 
    {
        [SerializeField]
        private TMP_Text _titleText;

        [SerializeField]
        private LayoutElement _titleLayoutElement;

        [SerializeField]
        private RawImage _thumbnailImage;

        [SerializeField]
        private RawImage _contactImage;
        
        private VlogVideo _vlogVideo;

        [Inject]
        private ImageDownloadSpinner _imageDownloader;
        
        [Inject]
        private VideoController _videoController;

        [Inject]
        private void Construct(VlogVideo vlog)
        {
            _vlogVideo = vlog;
            UpdateState();
        }

        private void OnEnable()
        {
            _titleLayoutElement.minHeight = _titleText.preferredHeight;
            UpdateState();
        }

        private void OnDisable()
        {
            // Destroying the texture frees it while the cell is hidden; on the next OnEnable,
            // UpdateState downloads the thumbnail again.
            Destroy(_thumbnailImage.texture);
            _thumbnailImage.texture = null;
        }
        
        public void PlayVlog()
        {
            _videoController.Play(_vlogVideo).Done();
        }
        
        private void UpdateState()
        {
            // Returns early until Construct has supplied a vlog, so an OnEnable that runs before
            // injection does nothing.
            if (_vlogVideo == null) return;
            _titleText.text = _vlogVideo.Title;
            _imageDownloader.DownloadTo(_vlogVideo.ThumbnailUrl, _thumbnailImage);
        }
        
        public class Factory : Zenject.Factory<VlogVideo, VlogListItemView>
        {
        }
    }
}
