/*
 * Shows one downloaded street image inside a layout; the nested factory creates it and passes the
 * image location as its argument.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Temple;
using Common.Download;

namespace SeldeTra.MapApp
{
	public class StreetViewPart : MonoBehaviour
	{
		[SerializeField] private RawImage _image;
		[SerializeField] private AspectRatioFitter _aspectRatio;
		[SerializeField] private LayoutElement _layoutElement;

		[Inject]
		private void Construct([InjectOptional] string imageLocation, IAssetDownloader<Texture2D> imageDownloader)
		{
			if (string.IsNullOrEmpty(imageLocation))
			{
				// With no location, the minimum width collapses so the empty part takes no
				// horizontal space.
				_layoutElement.minWidth = 0f;
				return;
			}

			imageDownloader.Download(imageLocation).Done(t =>
			{
				// The download can finish after this object is destroyed; the Unity null check is
				// then true and the texture is dropped.
				if (this._image != null)
				{
					this._image.SetNativeTexture(t);
					this._layoutElement.minWidth = t.width;
				}	
			});
		}

		public class Factory : Factory<string, StreetViewPart>
		{
		}
	}
}
