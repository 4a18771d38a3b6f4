/*
 * Shows a busy overlay, created once from a prefab under the buffering root, for as long as
 * VideoPlayer.IsBusy reports true. The check runs every frame.
 */
using UnityEngine;

public class VideoStateView : MonoBehaviour {
	[SerializeField] private VideoPlayer _videoPlayer;
	[SerializeField] private Transform _bufferingRoot;
	[SerializeField] private GameObject _busyPrefab;
	
	private void Start() {
		var blocker = Instantiate(_busyPrefab);
		blocker.transform.SetParent(_bufferingRoot, false);
	}
	
	private void Update ()
	{
		_bufferingRoot.gameObject.SetActive(_videoPlayer.IsBusy());
	}
}
