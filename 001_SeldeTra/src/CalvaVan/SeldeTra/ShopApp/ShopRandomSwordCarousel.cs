/*
 * Runs a slot-machine style carousel that shows downloaded sword images and reports which one the
 * player lands on. Initialize gives each inherited child slot a sword image, sets the column state
 * to Move and plays a spin sound. OnClaimSword stores the slot that is highest on screen in
 * _snapTransform, calls Stop and disables the claim button. OnSnap plays a lock sound and, one
 * second later, raises OnSwordSelected with that slot's index and hides the claim page.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Common.Content;
using Common.Download;
using SeldeTra.BigBroccoliBashApp;
using UnityEngine;
using UnityEngine.UI;
using UnityEventExt;
using Zenject;

namespace SeldeTra.ShopApp
{
    public class ShopRandomSwordCarousel : LorviVoSlotMachineColumn
    {
        [SerializeField]
        private GameObject _ClaimPage;
        [SerializeField]
        private Button _claimButton;
        private ImageDownloadSpinner _imageSpinner;

        [SerializeField, Header("Sound")]
        private SoundGroup _spinSounds;
        [SerializeField]
        private SoundGroup _lockSounds;
        private SoundManager _soundManager;

        /// <summary>
        /// Carries the child index of the chosen slot. Child i was given sword i in Initialize, so
        /// the index points back into the order of the sword sequence passed there.
        /// </summary>
        private readonly IntEvent _onSwordSelected = new IntEvent();
        public IntEvent OnSwordSelected
        {
            get { return _onSwordSelected; }
        }

        [Inject]
        private void Construct(ImageDownloadSpinner imageSpinner, SoundManager soundManager)
        {
            _imageSpinner = imageSpinner;
            _soundManager = soundManager;
        }

        public void Initialize(IEnumerable<Sword> swords)
        {
            _ClaimPage.SetActive(true);
            _claimButton.interactable = true;
            // Materialised once so the swords can be indexed. It must hold at least as many swords
            // as there are children, because slot i reads swordCollection[i].
            Sword[] swordCollection = swords.ToArray();
            for (int i = 0; i < _children.Count; i++)
            {
                _items[i] = _children[i].GetComponent<LorviVoSlotMachineItem>();
                RawImage itemImage = _children[i].GetComponentInChildren<RawImage>();
                _imageSpinner.DownloadTo(swordCollection[i].ImageUrl, itemImage);
            }
            _state = ColumnState.Move;
            _isInitialized = true;
            _soundManager.PlaySfx(_spinSounds.GetClip());
        }

        public void OnClaimSword()
        {
            // Starts from the first child and keeps whichever child has the greatest world y. For
            // example, children at y 120, 340 and -80 give the second child.
            _snapTransform = _children[0];
            for (int i = 1; i < _children.Count; i++)
            {
                if (_children[i].transform.position.y > _snapTransform.position.y)
                {
                    _snapTransform = _children[i];
                }
            }
            Stop();

            _claimButton.interactable = false;
        }

        protected override void OnSnap()
        {
            _soundManager.PlaySfx(_lockSounds.GetClip());
            // Waits one second before the selection is announced and the claim page closes.
            DOVirtual.DelayedCall(1f, () =>
            {
                OnSwordSelected.Invoke(_children.IndexOf(_snapTransform));
                _ClaimPage.SetActive(false);
            });

        }

    }
}
