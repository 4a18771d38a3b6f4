/*
 * Builds and animates the trophy screen. Start fills _content once with one view per repository
 * trophy, each followed by a randomly sized spacer. Every OnEnable replays an intro that pushes
 * and fades the intro panel away while bringing the app panel forward. ShowTrophy and HideTrophy
 * play a sound and open or close the detail overlay.
 */
using System.Collections.Generic;
using Common.Content;
using Common.Repositories;
using CalvaVan.Utils;
using DG.Tweening;
using CalvaVan.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.TrophiesApp
{
    public class TrophiesMainView : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup _introView;
        [SerializeField]
        private CanvasGroup _appView;
        [SerializeField]
        private PageGroup _overlayPageGroup;
        [SerializeField]
        private Page _trophyOverlay;
        [SerializeField]
        private TrophyDetailPage _trophyDetailPage;
        [SerializeField]
        private RectTransform _content;
        [SerializeField]
        private Vector2 _minMaxSpacingX = new Vector2(10, 200);
        [SerializeField]
        private Vector2 _minMaxSpacingY = new Vector2(10, 360);

        [SerializeField]
        private SoundGroup _showThrophySounds;
        [SerializeField]
        private SoundGroup _hideThrophySounds;
        private SoundManager _soundManager;

        /// <summary>
        /// Half of the intro length. The moves take twice this value (1.6 s), and both fades start
        /// at 0.8 s and last 0.8 s.
        /// </summary>
        private readonly float _fadeDuration = 0.8f;
        /// <summary>
        /// Z distance the panels travel: the app view starts at 400 and moves to 0, while the intro
        /// view moves to -400.
        /// </summary>
        private readonly float _zoomIndexChange = 400;
        private TrophyView.Factory _trophyFactory;
        private TrophyRepository _trophyRepository;

        [Inject]
        private void Construct(
            TrophyView.Factory trophyFactory,
            TrophyRepository trophyRepository,
            SoundManager soundManager)
        {
            _trophyFactory = trophyFactory;
            _trophyRepository = trophyRepository;
            _soundManager = soundManager;
        }

        private void OnEnable()
        {
            IntroSequence();
        }

        private void Start()
        {
            GenerateTrophies();
        }

        /// <summary>
        /// Appends to _content without clearing it, so a second call adds another full set of
        /// trophy views and spacers.
        /// </summary>
        public void GenerateTrophies()
        {
            IEnumerable<Trophy> trophies = _trophyRepository.GetAllTrophies();

            foreach (var trophy in trophies)
            {
                var trophyView = _trophyFactory.Create(trophy);
                // Passing false keeps the view's local layout values instead of preserving its
                // world position under the new parent.
                trophyView.transform.SetParent(_content, false);

                // Spacing between trophyView so that they are not overlapping
                var spacingUi = new GameObject();
                // Each spacer is a sibling after its trophy view. Its LayoutElement gets minimum
                // width and height from RandomRange on the min/max vectors, so the gaps differ
                // from one trophy to the next.
                spacingUi.transform.SetParent(_content, false);
                var spacingLayout = spacingUi.AddComponent<LayoutElement>();
                spacingLayout.minWidth = _minMaxSpacingX.RandomRange();
                spacingLayout.minHeight = _minMaxSpacingY.RandomRange();
            }
        }

        public void ShowTrophy(Trophy trophy)
        {

            _soundManager.PlaySfx(_showThrophySounds.GetClip());
            // Switches the overlay group to the trophy overlay before the detail page is filled
            // with this trophy.
            _overlayPageGroup.SetCurrentPage(_trophyOverlay);
            _trophyDetailPage.SetTrophy(trophy);
        }

        public void HideTrophy()
        {
            _soundManager.PlaySfx(_hideThrophySounds.GetClip());
            _overlayPageGroup.HideAll();
        }

        private void IntroSequence()
        {
            // Kills any earlier intro tweens tagged with this component through SetId, so
            // re-enabling mid-intro restarts the animation instead of stacking sequences.
            DOTween.Kill(this);
            // Both panels ignore input while animating. The app view takes raycasts again only
            // when the intro panel's fade completes.
            _appView.blocksRaycasts = false;
            _introView.blocksRaycasts = false;
            _appView.transform.SetLocalPositionZ (_zoomIndexChange);

            // Join runs both Z moves together from time 0, and Insert starts both fades at 0.8 s,
            // so the whole sequence ends at 1.6 s.
            DOTween.Sequence()
                .Join(_introView.transform.DOLocalMoveZ(-_zoomIndexChange, _fadeDuration * 2f))
                .Join(_appView.transform.DOLocalMoveZ(0, _fadeDuration * 2f))
                .Insert(_fadeDuration, _introView.DOFade(0f, _fadeDuration).OnComplete(() =>
                {
                    _appView.blocksRaycasts = true;
                }))
                .Insert(_fadeDuration, _appView.DOFade(1f, _fadeDuration).OnComplete(() =>
                {
                    _introView.blocksRaycasts = false;
                }))
                .SetId(this);
        }
    }
}
