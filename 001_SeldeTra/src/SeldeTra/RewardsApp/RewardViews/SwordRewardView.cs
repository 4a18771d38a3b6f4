/*
 * Shows an unlocked sword by looking it up by id in the repository and downloading its image into
 * the RawImage.
 */
using static GalnoRex.EventsResponseVO.Event;
using Common.Download;
using Common.Repositories;
using Temple;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.RewardsApp.RewardViews
{
    public class SwordRewardView : MonoBehaviour
    {
        [SerializeField] private RawImage _swordImage;

        [Inject]
        private void Construct(SwordUnlockData swordData, SwordRepository swordRepository, ImageDownloadSpinner imageDownloader)
        {
            var sword = swordRepository.GetSwordById(swordData.swordId);
            // An unknown id logs an error and returns early, leaving the image untouched with no
            // download started.
            if (sword == null)
            {
                Debug.LogErrorFormat("No sword found with id {0}", swordData.swordId);
                return;
            }

            imageDownloader.DownloadTo(sword.ImageUrl, _swordImage);
        }
        
        /// <summary>
        /// Zenject factory passing SwordUnlockData to Construct.
        /// </summary>
        public class EventFactory : Factory<SwordUnlockData, SwordRewardView>
        {
        }
    }
}
