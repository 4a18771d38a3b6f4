/*
 * Shows one vlog row: it sets the title text and downloads the thumbnail for the injected
 * VlogVideo, and plays the vlog, hiding the VideoPlayer when playback finishes. If no vlog is
 * injected, Construct leaves every field unset and UpdateState does nothing.
 */
using EnhancedUI.EnhancedScroller;
using CalvaVan.Common;
using CalvaVan.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.VideosApp
{
	public class VlogListItemView : EnhancedScrollerCellView
	{
		[SerializeField] private TMP_Text _titleText;
		[SerializeField] private LayoutElement _titleLayoutElement;
		[SerializeField] private RawImage _thumbnailImage;
		[SerializeField] private RawImage _contactImage;
		
		
		private VlogVideo _vlogVideo;
		private VideoPlayer _videoPlayer;
		private ImageDownloadSpinner _imageDownloader;

		/// <summary>
		/// The vlog parameter is optional. When it is null, the player and downloader are not
		/// stored either, so PlayVlog can only work on rows created with a vlog.
		/// </summary>
		[Inject]
		private void Construct([InjectOptional] VlogVideo vlog, VideoPlayer videoPlayer, ImageDownloadSpinner imageDownloader)
		{
			if (vlog == null)
			{
				return;
			}
			
			_vlogVideo = vlog;
			_videoPlayer = videoPlayer;
			_imageDownloader = imageDownloader;
			UpdateState();
		}

		public class Factory : Factory<VlogVideo, VlogListItemView>
		{
		}
		
		private void OnEnable()
		{
			// Sizes the title area from the text as it is currently laid out. This happens before
			// UpdateState assigns the new title.
			_titleLayoutElement.minHeight = _titleText.preferredHeight;
			UpdateState();
		}
		
		private void OnDisable()
		{
			// Frees the downloaded thumbnail texture while the row is inactive; OnEnable downloads
			// it again.
			Destroy(_thumbnailImage.texture);
			_thumbnailImage.texture = null;
		}

		public void PlayVlog()
		{
			_vlogVideo.Play().Done(() => _videoPlayer.Hide());
		}
		
		private void UpdateState()
		{
			if (_vlogVideo == null)
				return;
			
			_titleText.text = _vlogVideo.Title;
			_imageDownloader.DownloadTo(_vlogVideo.ThumbnailUrl, _thumbnailImage);
		}
	}
}
