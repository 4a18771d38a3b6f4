/*
 * One option in a sword vote: SetChoice animates it in, labels it, loads the sword image and wires
 * its click to vote for that sword.
 */
using DG.Tweening;
using Common.Content;
using Common.Download;
using SeldeTra.VideoPlayerApp;
using CalvaVan.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// A sword voting option
/// </summary>
public class SwordChoiceOption : MonoBehaviour
{
	[SerializeField] private RawImage _swordImage;
	[SerializeField] private Button _button;
	[SerializeField] private TMP_Text _buttonText;
	[SerializeField] private Vector2 _originLocation;
	[SerializeField] private Vector2 _targetLocation;
	
	private ImageDownloadSpinner _imageDownloader;

	[Inject]
	private void Construct(ImageDownloadSpinner imageDownloader)
	{
		_imageDownloader = imageDownloader;
	}
	
	public void SetChoice(Sword sword, VideoSequenceChoice choice)
	{
		var rt = GetComponent<RectTransform>();
		rt.anchoredPosition = _originLocation;
		// Starts from _originLocation, waits 0.3 s, then slides to _targetLocation over 0.5 s with
		// an overshooting ease.
		rt.DOAnchorPos(_targetLocation, 0.5f).SetEase(Ease.OutBack).SetDelay(0.3f);
		_buttonText.text = sword.Name;
		// Dropping old listeners makes a reused option vote only for the sword it now shows.
		_button.onClick.RemoveAllListeners();
		_button.onClick.AddListener(() => choice.MakeChoice(sword));
		_imageDownloader.DownloadTo(sword.ImageUrl, _swordImage);
	}
}
