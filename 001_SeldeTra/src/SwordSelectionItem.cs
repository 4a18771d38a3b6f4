/*
 * Represents one selectable sword tile. Construct names the object, shows the sword name,
 * instantiates the badge prefab for the player's sword level and starts the image download.
 * Selection is delegated to the parent SwordSelectionView found in Start, and the tile enlarges
 * when the view accepts it.
 */
using DG.Tweening;
using Common.Download;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Common.Content;
using Common.User;
using SeldeTra.ForHireApp;

public class SwordSelectionItem : MonoBehaviour
{
    /// <summary>
    /// Read live from the player controller and floored, so it follows level changes made after
    /// construction.
    /// </summary>
    public int Level
    {
        get { return Mathf.FloorToInt(_playerController.GetLevelOfSword(Sword.Id)); }
    }
    public Sword Sword { get; private set; }

    [SerializeField]
    private TMP_Text _swordName;
    [SerializeField]
    private RawImage _swordImage;
    [SerializeField]
    private Transform _swordBadgeHolder;
    [SerializeField]
    private SwordBadge[] _levelBadgePrefabs;
    [SerializeField]
    private Sprite[] _shields;
    [SerializeField]
    private Button _button;
    [SerializeField]
    private CanvasGroup _canvasGroup;

    private SwordSelectionView _swordSelectionView;
    private PlayerController _playerController;

    [Inject]
    public void Construct([InjectOptional]Sword sword, ImageDownloadSpinner imageDownloader, PlayerController playerController)
    {
        // Without an injected sword, the method returns before anything is set and the tile stays
        // unfilled.
        if (sword == null)
        {
            return;
        }

        Sword = sword;
        _playerController = playerController;
        name = string.Format("{0}({1})", Sword.Name, Level);
        _swordName.text = sword.Name;

        // Level 1 picks the first badge. Levels below 1 clamp to index 0 and levels past the array
        // clamp to the last index; for example, Level 9 with three prefabs gives index 2.
        int badgeIndex = Mathf.Clamp(Level - 1, 0, _levelBadgePrefabs.Length - 1);

        var badge = Instantiate(_levelBadgePrefabs[badgeIndex]);
        badge.Init(sword, _playerController.GetXpOfSword(Sword.Id));
        badge.transform.SetParent(_swordBadgeHolder, false);

        imageDownloader.DownloadTo(sword.ImageUrl, _swordImage);
    }
    private void Start()
    {
        _swordSelectionView = GetComponentInParent<SwordSelectionView>();
    }

    private void OnEnable()
    {
        // Resets any scale left over from an earlier selection.
        transform.localScale = Vector3.one;
    }

    public void SelectSword()
    {
        var success = _swordSelectionView.SelectSword(this);
        ScaleSwordItem(success);
    }

    public void ScaleSwordItem(bool value)
    {
        // Scales to 1.1 when the view accepted the selection and back to 1 otherwise, over 0.5 s.
        float scale = (value) ? 1.1f : 1f;
        transform.DOScale(Vector3.one * scale, 0.5f).SetEase(Ease.InOutBack);
    }

    /// <summary>
    /// Changes only the button and its transparency (0.5 when disabled); the GameObject itself
    /// stays active.
    /// </summary>
    public void SetActive(bool value)
    {
        _button.interactable = value;
        _canvasGroup.alpha = (value) ? 1f : 0.5f;
    }

    public class Factory : Factory<Sword, SwordSelectionItem>
    {
    }
}
