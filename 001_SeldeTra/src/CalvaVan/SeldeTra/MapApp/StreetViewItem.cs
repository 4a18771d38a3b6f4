/*
 * A tappable street-view image created by a Zenject factory. The factory supplies the image
 * location, the map item id and a static flag, and Construct starts downloading the image into the
 * RawImage. A tap plays the optional click sound and fires the item-found signal with the id.
 * Unless the item is static, the object is then destroyed, so a non-static item reports only once.
 */
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.MapApp
{
    /// <summary>
    /// Construct reads the RawImage with GetComponent, so this attribute makes sure that component
    /// is present.
    /// </summary>
    [RequireComponent(typeof(RawImage))]
    public class StreetViewItem : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private AudioClip _clickSound;

        /// <summary>
        /// These generic arguments match the first three parameters of Construct, in order. The
        /// installer's BindFactory must use the same list.
        /// </summary>
        public class Factory : Factory<string, uint, bool, StreetViewItem>
        {
        }

        private uint _id;
        private bool _staticItem;
        private MapLocationItemFoundSignal.Trigger _itemFoundTrigger;
        private SoundManager _soundManager;

        [Inject]
        private void Construct(string imageLocation,
            uint mapItemId,
            bool staticItem,
            ImageDownloadSpinner downloadSpinner,
            MapLocationItemFoundSignal.Trigger itemFoundTrigger,
            SoundManager soundManager)
        {
            _id = mapItemId;
            _itemFoundTrigger = itemFoundTrigger;
            _soundManager = soundManager;
            _staticItem = staticItem;

            downloadSpinner.DownloadTo(imageLocation, GetComponent<RawImage>());
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_clickSound != null)
            {
                _soundManager.PlaySfx(_clickSound);
            }

            _itemFoundTrigger.Fire(_id);

            if (!_staticItem)
            {
                Destroy(gameObject);
            }
        }
    }
}
