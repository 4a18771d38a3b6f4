/*
 * List item for one achievement. The Zenject factory passes the achievement in, and Construct
 * starts downloading its image into the RawImage through the spinner helper.
 */
using Common.Content;
using Common.Download;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.Achievements
{
    public class AchievementItemView : MonoBehaviour
    {
        [SerializeField]
        RawImage _image;

        [Inject]
        void Construct(Achievement achievement, ImageDownloadSpinner downloadSpinner)
        {
            downloadSpinner.DownloadTo(achievement.ImageUrl, _image);
        }

        public class Factory : Factory<Achievement, AchievementItemView> {}
    }
}
