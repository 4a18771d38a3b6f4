/*
 * A confirm dialog created through its Zenject factory with a parent and a Params bundle.
 * Construct fills the four labels, hooks the buttons, starts the intro tween and then moves the
 * window under the parent as its last sibling. The no button plays the outro tween and destroys
 * the window; the yes button only runs the caller's AcceptAction and does not close the window
 * itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CalvaVan;
using UniRx;
using CalvaVan.UI;
using DG.Tweening;
using UnityEngine.Events;
using TMPro;
using Zenject;

namespace UI
{
    public class ModalYesNoWindow : MonoBehaviour
    {
        [SerializeField]
        PageTweenSettings _pageTweenIn;
        [SerializeField]
        PageTweenSettings _pageTweenOut;
        [SerializeField]
        private Button _yesButton;
        [SerializeField]
        private Button _noButton;
        [SerializeField]
        private TMP_Text _yesButtonLabel;
        [SerializeField]
        private TMP_Text _noButtonLabel;
        [SerializeField]
        private TMP_Text _headerText;
        [SerializeField]
        private TMP_Text _descriptionText;

        /// <summary>
        /// Create(parent, params) passes both arguments into Construct.
        /// </summary>
        public class Factory : Factory<Transform, Params, ModalYesNoWindow>
        {}

        [Inject]
        void Construct(Transform parent, Params windowParams)
        {
            _yesButtonLabel.text = windowParams.YesText;
            _noButtonLabel.text = windowParams.NoText;

            _headerText.text = windowParams.HeaderText;
            _descriptionText.text = windowParams.DescriptionText;
            // AcceptAction is read at click time and must be non-null, or Invoke throws; the
            // window stays open after it runs.
            _yesButton.onClick.AddListener(() => { windowParams.AcceptAction.Invoke(); });
            _noButton.onClick.AddListener(CloseWindow);

            _pageTweenIn.GetTween(transform as RectTransform).SetId(this).Play();

            transform.SetParent(parent, false);
            transform.SetAsLastSibling();
        }

        private void CloseWindow()
        {
            _pageTweenOut.GetTween(transform as RectTransform).SetId(this).Play().OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }

        /// <summary>
        /// Immutable bundle of the dialog's texts and the accept callback, set only by the
        /// constructor.
        /// </summary>
        public struct Params
        {
            public readonly string HeaderText;
            public readonly string DescriptionText;
            public readonly string YesText;
            public readonly string NoText;
            public readonly Action AcceptAction;

            public Params(string headerText, string descriptionText, string yesText, string noText, Action acceptAction)
            {
                HeaderText = headerText;
                DescriptionText = descriptionText;
                YesText = yesText;
                NoText = noText;
                AcceptAction = acceptAction;
            }
        }
    }
}
