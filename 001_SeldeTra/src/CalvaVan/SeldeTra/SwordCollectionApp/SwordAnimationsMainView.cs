/*
 * Plays the on-screen animation for a single sword. It shows the sword's panel, fills a level
 * progress bar, can play a fusion effect, and fades the view out at the end. A caller first uses
 * ApplySword, which fills in the name, shield colour and level and resolves once the sword image
 * has downloaded. ShowTransitionIn and, optionally, ShowFuse then play timed DOTween sequences,
 * and Hide fades the canvas group out. The tweens in ShowTransitionIn, ShowFuse and Hide are
 * tagged with this view as their id, so the skip button can jump all of them to their end at once.
 * _sword, set by ApplySword, is the value carried by the upgrade and level-up signals.
 */
namespace CalvaVan.SeldeTra.SwordCollectionApp
{
    using DG.Tweening;
    using Temple;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using RSG;
    using CalvaVan.Utils;
    using CalvaVan.Common;
    using Zenject;
    using CalvaVan.Common.Signals;
    using CalvaVan;
    using CalvaVan.Common.User;

    public class SwordAnimationsMainView : MonoBehaviour
    {
        [SerializeField]
        Button _skipButton;

        [SerializeField]
        [Header("Sword Panel")]
        Canvas _start;
        [SerializeField]
        Animator _startAnimator;
        [SerializeField]
        RawImage _startSword;
        [SerializeField]
        Image _progressImage;
        [SerializeField]
        TextMeshProUGUI _level;
        [SerializeField]
        TMP_Text _swordNameText;
        [SerializeField]
        Image _shieldImage;

        [Header("Sword Fusion")]
        [SerializeField]
        GameObject _fuse;
        [SerializeField]
        Animator _fuseAnimator;
        [SerializeField]
        RawImage[] _fuseSwords;

        [Header("Sound")]
        [SerializeField]
        SoundGroup _swordGetSound;
        [SerializeField]
        SoundGroup _swordLevelUpSound;

        SoundManager _soundManager;
        IAssetDownloader<Texture2D> _imageDownloader;
        SwordUpgradedSignal.Trigger _swordUpgradedTrigger;
        SwordLevelledUpSignal.Trigger _swordLevelledUpTrigger;
        Sword _sword;

        [Inject]
        void Construct(IAssetDownloader<Texture2D> imageDownloader, SoundManager soundManager, 
            SwordUpgradedSignal.Trigger swordUpgradedTrigger, SwordLevelledUpSignal.Trigger swordLeveledUpTrigger)
        {
            _imageDownloader = imageDownloader;
            _soundManager = soundManager;
            // The view starts fully transparent, and FadeIn later brings alpha up to 1.
            GetComponent<CanvasGroup>().alpha = 0;
            _swordUpgradedTrigger = swordUpgradedTrigger;
            _swordLevelledUpTrigger = swordLeveledUpTrigger;

            // Passing true for withCallbacks makes DOTween run the OnComplete handlers of every
            // tween tagged with this view, so the promises waiting on those tweens still resolve
            // when the user skips.
            _skipButton.onClick.AddListener(() => DOTween.Complete(this, true));
        }
        
        /// <summary>
        /// Both panels are hidden before the download starts. The returned promise resolves after
        /// the texture is applied, or rejects with the download's error.
        /// </summary>
        public IPromise ApplySword(Sword sword, int level)
        {
            var p = new Promise();

            _sword = sword;

            _level.text = level.ToString();
            _fuse.SetActive(false);
            _start.enabled = false;
            _startSword.enabled = false;

            _swordNameText.text = sword.Name;
            _shieldImage.color = ColorExt.ParseHtmlColor(sword.ShieldColor, default(Color));
            _imageDownloader.Download(sword.ImageUrl).Done(tex =>
            {
                SetSwordImages(tex);

                p.Resolve();
            }, ex => p.Reject(ex));

            return p;
        }

        /// <summary>
        /// The levels are fractional: the integer part is the level and the fraction is progress
        /// toward the next one. For example, 2.4 shows "2" with the bar 40% full. When fromFuse is
        /// false, the bar stays at previousLevel.
        /// </summary>
        public IPromise ShowTransitionIn(bool fromFuse, float previousLevel, float currentLevel)
        {
            var p = new Promise();
            _soundManager.PlaySfx(_swordGetSound.GetClip());
            this.FadeIn().Done(() =>
            {
                this._start.enabled = true;
                this._start.gameObject.SetActive(true);
                this._startSword.enabled = !fromFuse;

                this._progressImage.fillAmount = previousLevel % 1;
                // The value is floored before formatting with "0", so 2.9 shows "2" rather than
                // rounding up to "3".
                this._level.text = Mathf.Floor(previousLevel).ToString("0");
                this._startAnimator.SetInteger("Show", (int)previousLevel);
                this._startAnimator.SetTrigger("TransitionIn");

                // This fixed delay of about 1.67 seconds runs before the bar moves.
                var tween = DOTween.Sequence()
                            .AppendInterval(1.6666666f);

                if (fromFuse)
                {
                    
                    // Worked example: previous 2.7 and current 3.2. The bar fills to 1, resets to
                    // 0, ShowLevelUp(3) runs, and then the bar fills to 0.2. A jump of several
                    // levels still fills the bar only once.
                    if ((int)currentLevel > (int)previousLevel)
                    {
                        // SetSpeedBased turns 0.2 into fill per second rather than a duration.
                        // Filling from 0.7 to 1 therefore takes 1.5 seconds.
                        tween.Append(this._progressImage.DOFillAmount(1, 0.2f).SetSpeedBased().OnComplete(() =>
                                {
                                    this._progressImage.fillAmount = 0;
                                }))
                                .AppendCallback(() => ShowLevelUp((int)currentLevel));
                    }

                    tween.Append(this._progressImage.DOFillAmount(currentLevel % 1, 0.2f).SetSpeedBased());
                }

                // This final 2.5 second hold keeps the result on screen before the promise
                // resolves.
                tween.AppendInterval(2.5f)
                    .OnComplete(() => p.Resolve()).SetId(this).Play();
            });

            return p;
        }

        /// <summary>
        /// Shows the fuse object, fires the upgraded signal, and after 4.6 seconds restores the
        /// start panel. It then chains ShowTransitionIn with fromFuse set to true, so the returned
        /// promise resolves only when that second transition ends.
        /// </summary>
        public IPromise ShowFuse(float previousLevel, float currentLevel)
        {
            var p = new Promise();

            this._start.enabled = false;
            this._startSword.enabled = false;
            this._fuse.SetActive(true);
            
            _swordUpgradedTrigger.Fire(_sword);

            DOVirtual.DelayedCall(4.6f, () =>
            {
                this._startAnimator.enabled = true;
                p.Resolve();
                this._start.enabled = true;
                this._startSword.enabled = true;
                this._fuse.SetActive(false);
            }).SetId(this);
            p.Done();
            return p.Then(() => ShowTransitionIn(true, previousLevel, currentLevel));
        }

        /// <summary>
        /// This is called from the ShowTransitionIn sequence at the moment the bar wraps.
        /// </summary>
        public void ShowLevelUp(int newLevel)
        {
            _swordLevelledUpTrigger.Fire(_sword);
            _soundManager.PlaySfx(_swordLevelUpSound.GetClip());

            this._startAnimator.SetTrigger("LevelUp");
            this._level.text = newLevel.ToString();
        }

        /// <summary>
        /// Fades out over 0.3 seconds. Because the tween is tagged with this view, the skip button
        /// also completes it.
        /// </summary>
        public IPromise Hide()
        {
            var p = new Promise();

            this.GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(p.Resolve).SetId(this);

            return p;
        }

        /// <summary>
        /// The same texture goes on the start sword and on every fusion sword image.
        /// </summary>
        void SetSwordImages(Texture2D tex)
        {
            if (_startSword != null)
            {
                _startSword.SetNativeTexture(tex);
                for (int i = 0; i < _fuseSwords.Length; i++)
                {
                    _fuseSwords[i].SetNativeTexture(tex);
                }
            }
        }

        /// <summary>
        /// When the view is already opaque the promise resolves at once, so the second
        /// ShowTransitionIn after ShowFuse does not fade again.
        /// </summary>
        IPromise FadeIn()
        {
            var p = new Promise();

            if (GetComponent<CanvasGroup>().alpha < 1)
                this.GetComponent<CanvasGroup>().DOFade(1, 0.2f).OnComplete(p.Resolve);
            else
                p.Resolve();

            return p;
        }
    }
}
