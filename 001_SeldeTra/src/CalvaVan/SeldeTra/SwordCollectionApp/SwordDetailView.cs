/*
 * Fills the shared detail page for whichever sword it is given, so one view serves every sword in
 * turn. SetSword sets the texts and starts loading the image from the sword's URL into the
 * RawImage. It then rebuilds the achievement rows from the achievement controller's unlocked list
 * for that sword id and fires the viewed signal with the sword.
 */
using Common.Content;
using Common.Download;
using SeldeTra;
using SeldeTra.Achievements;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.SwordCollectionApp
{
    /// <summary>
    /// A sword's detail page: its name, description and image, and the achievements the player
    /// earned with it.
    /// </summary>
    public class SwordDetailView : MonoBehaviour
    {
        [SerializeField] private TMP_Text _swordName;
        [SerializeField] private TMP_Text _swordDescription;
        [SerializeField] private RawImage _swordImage;
        [SerializeField] private RectTransform _achievementList;

        private SwordDetailsViewedSignal.Trigger _viewedTrigger;
        private ImageDownloadSpinner _imageDownloader;
        private AchievementController _achievementController;
        private AchievementItemView.Factory _achievementItemViewFactory;

        [Inject]
        private void Construct(SwordDetailsViewedSignal.Trigger viewedTrigger, ImageDownloadSpinner imageDownloader,
            AchievementController achievementController, AchievementItemView.Factory achievementItemViewFactory)
        {
            _viewedTrigger = viewedTrigger;
            _imageDownloader = imageDownloader;
            _achievementController = achievementController;
            _achievementItemViewFactory = achievementItemViewFactory;
        }

        public void SetSword(Sword sword)
        {
            _swordName.text = sword.Name;
            _swordDescription.text = sword.Description;
            _imageDownloader.DownloadTo(sword.ImageUrl, _swordImage);

            // The previous sword's achievements are replaced.
            _achievementList.DestroyAllChildren();
            // Object.Destroy takes effect at the end of the frame, so the old rows still sit under
            // the list while the new ones are added.
            foreach (var achievement in _achievementController.GetUnlockedAchievementsOfSword(sword.Id))
            {
                _achievementItemViewFactory.Create(achievement).transform.SetParent(_achievementList, false);
            }

            // Fires on every call, so reopening the same sword counts as another view.
            _viewedTrigger.Fire(sword);
        }
    }
}
