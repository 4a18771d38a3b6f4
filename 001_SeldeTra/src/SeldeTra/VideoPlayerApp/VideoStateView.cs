/*
 * Creates one busy indicator under the buffering root at startup. Each frame, the root is shown
 * only while the video player reports IsBusy.
 */
using UnityEngine;

namespace SeldeTra.VideoPlayerApp {

  public class VideoStateView : MonoBehaviour
  {
    [SerializeField] private VideoPlayer _videoPlayer;
    [SerializeField] private Transform _bufferingRoot;
    [SerializeField] private GameObject _busyPrefab;

    private void Start()
    {
      GameObject busy = Instantiate(_busyPrefab);
      busy.transform.SetParent(_bufferingRoot, false);
    }

    private void Update()
    {
      _bufferingRoot.gameObject.SetActive(_videoPlayer.IsBusy());
    }
  }
}
