/*
 * Presents the sword panel and the fusion animation, with the steps sequenced by promises and
 * DOTween tweens. ApplySword fills in the text and downloads the image. ShowTransitionIn fades the
 * canvas in and animates the level progress. ShowFuse shows the fusion object for 4.6 s and then
 * reruns the transition with the fill and level-up. Hide fades out. Tweens with this as their id
 * can be skipped: the button's DOTween.Complete(this) jumps them to their end and fires their
 * completion callbacks.
 */
using Common.Content;
using Common.Download;
using Common.Signals;
using DG.Tweening;
using RSG;
using Temple;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.RewardsApp
{
    public class SwordAnimationsMainView : MonoBehaviour
    {
        [SerializeField] private Button _skipButton;

        [Header("Sword Panel")] 
        [SerializeField] private Canvas _start;
        [SerializeField] private Animator _startAnimator;
        [SerializeField] private RawImage _startSword;
        [SerializeField] private Image _progressImage;
        [SerializeField] private TextMeshProUGUI _level;
        [SerializeField] private TMP_Text _swordNameText;
        [SerializeField] private Image _shieldImage;

        [Header("Sword Fusion")] 
        [SerializeField] private GameObject _fuse;
        [SerializeField] private Animator _fuseAnimator;
        [SerializeField] private RawImage[] _fuseSwords;

        [Header("Sound")]
        [SerializeField] private SoundGroup _swordGetSound;
        [SerializeField] private SoundGroup _swordLevelUpSound;
        
        private SoundManager _soundManager;
        private IAssetDownloader<Texture2D> _imageDownloader;
        private SwordLevelledUpSignal.Trigger _swordLevelledUpTrigger;

        private Sword _sword;

        [Inject]
        private void Construct(IAssetDownloader<Texture2D> imageDownloader, SoundManager soundManager, SwordLevelledUpSignal.Trigger swordLeveledUpTrigger)
        {
            _imageDownloader = imageDownloader;
            _soundManager = soundManager;
			// The panel starts invisible, and FadeIn raises the alpha on first show.
			GetComponent<CanvasGroup>().alpha = 0;
            _swordLevelledUpTrigger = swordLeveledUpTrigger;

            // Completing rather than killing the tweens still runs their OnComplete, so the
            // promises waiting on them resolve.
            _skipButton.onClick.AddListener(() =>
            {
                DOTween.Complete(this);
            });
        }

        public IPromise ApplySword(Sword sword, int level)
        {
            Promise p = new Promise();
            _sword = sword;
            _level.text = level.ToString();
            _fuse.SetActive(false);
            _start.enabled = false;
            _startSword.enabled = false;
            _swordNameText.text = sword.Name;
            _shieldImage.color = ColorExt.ParseHtmlColor(sword.ShieldColor, Color.clear);
            // Resolves only once the image has arrived. A failed download rejects, which ends the
            // controller's chain early.
            _imageDownloader.Download(sword.ImageUrl).Done(tex =>
            {
                SetSwordImages(tex);
                p.Resolve();
            }, ex => p.Reject(ex));
            return p;
        }

        public IPromise ShowTransitionIn(bool fromFuse, float previousLevel, float currentLevel)
        {
            Promise p = new Promise();

            _soundManager.PlaySfx(_swordGetSound.GetClip());

            FadeIn().Done(() =>
            {
                _start.enabled = true;
                _start.gameObject.SetActive(true);
                // During the post-fuse transition the start sword image stays hidden.
                _startSword.enabled = !fromFuse;
                // E.g. previousLevel 3.4 shows level 3 with the bar 40% filled.
                _progressImage.fillAmount = previousLevel % 1f;
                _level.text = Mathf.Floor(previousLevel).ToString("0");
                _startAnimator.SetInteger("Show", (int) previousLevel);
                _startAnimator.SetTrigger("TransitionIn");
                // A fixed 5/3 s wait comes before any fill animation.
                var seq = DOTween.Sequence().AppendInterval(5f/3f);
                if (fromFuse)
                {
                    // Compares whole levels; from 2.8 to 3.2 the bar fills to full, resets to 0,
                    // shows level 3 and then fills to 0.2.
                    if ((int) currentLevel > (int) previousLevel)//level up!
                    {
                        // SetSpeedBased turns .2 into fill per second, so going from 0.8 to 1
                        // takes one second.
                        seq.Append(_progressImage.DOFillAmount(1f, .2f).SetSpeedBased().OnComplete(() =>
                            {
                                _progressImage.fillAmount = 0;
                            }))
                            .AppendCallback(() =>
                            {
                                ShowLevelUp((int) currentLevel);
                            });
                    }
                    seq.Append(_progressImage.DOFillAmount(currentLevel % 1f, .2f).SetSpeedBased());
                }
                // Resolves after a final 2.5 s hold. The id lets skip complete the whole sequence.
                seq.AppendInterval(2.5f)
                    .OnComplete(() => p.Resolve())
                    .SetId(this)
                    .Play();
            });
            return p;
        }

        public IPromise ShowFuse(float previousLevel, float currentLevel)
        {
            Promise p = new Promise();
            _start.enabled = false;
            _startSword.enabled = false;
            _fuse.SetActive(true);
            // After 23/5 = 4.6 s it hides the fuse object and re-enables the panel. Skip can
            // complete this call early.
            DOVirtual.DelayedCall(23f/5f, () =>
            {
                _startAnimator.enabled = true;
                p.Resolve();
                _start.enabled = true;
                _startSword.enabled = true;
                _fuse.SetActive(false);
            }).SetId(this);
            p.Done();
            // The transition runs with fromFuse true, so the progress fill and any level-up play
            // this time.
            return p.Then(() => ShowTransitionIn(true, previousLevel, currentLevel));
        }

        public void ShowLevelUp(int newLevel)
        {
            // Uses the sword stored by ApplySword, so ApplySword must have run first.
            _swordLevelledUpTrigger.Fire(_sword);
            _soundManager.PlaySfx(_swordLevelUpSound.GetClip());
            _startAnimator.SetTrigger("LevelUp");
            _level.text = newLevel.ToString();
        }

        public IPromise Hide()
        {
            Promise p = new Promise();
            // Tagged with this, so the skip button also completes the fade-out.
            GetComponent<CanvasGroup>().DOFade(0, .3f).OnComplete(p.Resolve).SetId(this);
            return p;
        }

        private void SetSwordImages(Texture2D tex)
        {
            // Skips the assignment if the view was destroyed before the download finished.
            if (_startSword != null)
            {
                _startSword.SetNativeTexture(tex);
                for (int i = 0; i < _fuseSwords.Length; i++)
                {
                    _fuseSwords[i].SetNativeTexture(tex);
                }
            }
        }

        IPromise FadeIn()
        {
            Promise p = new Promise();
            // At full alpha it resolves at once. This fade has no id, so skip does not affect it.
            if (GetComponent<CanvasGroup>().alpha < 1)
            {
                GetComponent<CanvasGroup>().DOFade(1, .2f).OnComplete(p.Resolve);
            }
            else
            {
                p.Resolve();
            }
            return p;
        }
    }
}
