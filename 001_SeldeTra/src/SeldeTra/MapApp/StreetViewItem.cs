/*
 * A tappable item placed in the street view. Its factory passes an image location, an item id and
 * a static flag, and the image is downloaded into its RawImage when it is created. A tap plays the
 * optional click sound and fires the item found trigger with the id. A static item then only
 * disables this component and stays visible, while any other item destroys its game object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using Common.Download;
using Common.Content;

namespace SeldeTra.MapApp {
	[RequireComponent(typeof(RawImage))]
	public class StreetViewItem : MonoBehaviour, IPointerClickHandler {

		public class Factory : Factory<string, uint, bool, StreetViewItem> {
		}

		uint _id;

		[SerializeField]
		AudioClip _clickSound;

		bool _staticItem;

		MapLocationItemFoundSignal.Trigger _itemFoundTrigger;

		SoundManager _soundManager;

		[Inject]
		void Construct(string imageLocation, uint mapItemId, bool staticItem, ImageDownloadSpinner downloadSpinner, MapLocationItemFoundSignal.Trigger itemFoundTrigger, SoundManager soundManager){
			_id = mapItemId;
			_itemFoundTrigger = itemFoundTrigger;
			_soundManager = soundManager;
			_staticItem = staticItem;
			downloadSpinner.DownloadTo(imageLocation, GetComponent<RawImage>());
		}

		public void OnPointerClick(PointerEventData eventData){
			if(_clickSound != null){
				_soundManager.PlaySfx(_clickSound);
			}
			_itemFoundTrigger.Fire(_id);
			if(_staticItem){
				// A disabled component no longer gets clicks from the event system, so a static
				// item reports its id only once.
				enabled = false;
			} else {
				Destroy(gameObject);
			}
		}
	}
}
