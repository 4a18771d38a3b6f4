/*
 * List item view that downloads its achievement's image into a RawImage when injected; the nested
 * Factory lets Zenject create one per achievement, passing the achievement in.
 */
using CalvaVan.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.Achievements
{
    public class AchievementItemView
        : MonoBehaviour
    {
        [SerializeField] private RawImage _image;

        [Inject]
        private void Construct(Achievement achievement, ImageDownloadSpinner downloadSpinner)
        {
            downloadSpinner.DownloadTo(achievement.ImageUrl, _image);
        }

        public class Factory
            : Zenject.Factory<Achievement, AchievementItemView>
        {
        }
    }
}
