/*
 * Shows one trophy as a tile: its downloaded image, a progress bar whose width and sprite follow
 * the trophy's progress, and a click that opens the trophy in TrophiesMainView.
 */
using CalvaVan.SeldeTra.TrophiesApp;
using CalvaVan.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class TrophyView : MonoBehaviour,
    IPointerClickHandler
{
    [SerializeField]
    private RawImage _trophyImage;

    [SerializeField]
    private Image _progress;

    [SerializeField]
    private Sprite _progressSprite;

    [SerializeField]
    private Sprite _completedSprite;

    private TrophiesMainView _mainView;
    private Trophy _trophy;
    private ImageDownloadSpinner _imageDownloader;
    
    public class Factory : Factory<Trophy, TrophyView>
    {
    }

    [Inject]
    public void Construct(
        [InjectOptional]
        Trophy trophy,
        ImageDownloadSpinner imageDownloader,
        TrophiesMainView mainView)
    {
        _mainView = mainView;
        _imageDownloader = imageDownloader;

        // The trophy is optional, so the view can be injected without one and filled later through
        // SetTrophy, as TrophyDetailPage does.
        if (trophy != null)
        {
            SetTrophy(trophy);
        }
    }

    private void Start()
    {
        // Tilts the first child by a random whole number of degrees from -8 to 7, because the int
        // overload of Random.Range excludes its maximum.
        transform.GetChild(0).Rotate(Vector3.forward, Random.Range(-8, 8));
    }

    public void SetTrophy(Trophy trophy)
    {
        _trophy = trophy;
        // Bar width never drops below a quarter: progress 0.1 becomes 0.25, 0.6 stays 0.6, and
        // anything from 1.0 up becomes 1, the only width that selects the completed sprite.
        _progress.rectTransform.anchorMax = new Vector2(Mathf.Clamp(trophy.Progress, 0.25f, 1.0f), 1);
        _progress.sprite = _progress.rectTransform.anchorMax.x < 1 ? _progressSprite : _completedSprite;
        _imageDownloader.DownloadTo(trophy.ImageUrl, _trophyImage);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        _mainView.ShowTrophy(_trophy);
    }
}
