/*
 * Displays an unlocked content item. The label text comes from the content lookup by item id and
 * type, and the image is downloaded into the RawImage when the lookup returns a URL.
 */
using GalnoRex.Content;
using static GalnoRex.EventsResponseVO.Event;
using Common.Download;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.RewardsApp.RewardViews
{
    public class ContentItemRewardView : MonoBehaviour
    {
        [SerializeField] private RawImage _image;
        [SerializeField] private TMP_Text _typeText;

        [Inject]
        private void Construct(ContentItemUnlockData contentItemData, ContentLookup contentLookup, ImageDownloadSpinner downloader)
        {
            _typeText.text = contentLookup.GetNameForContent(contentItemData.contentItemId, contentItemData.type);
            string imageUrl = contentLookup.GetImageUrlForContent(contentItemData.contentItemId, contentItemData.type);
            // With a null URL no download starts and the RawImage keeps the texture from the
            // prefab.
            if (imageUrl != null)
            {
                downloader.DownloadTo(imageUrl, _image);
            }
        }

        /// <summary>
        /// Zenject factory passing ContentItemUnlockData to Construct.
        /// </summary>
        public class EventFactory : Factory<ContentItemUnlockData, ContentItemRewardView>
        {
        }
    }
}
