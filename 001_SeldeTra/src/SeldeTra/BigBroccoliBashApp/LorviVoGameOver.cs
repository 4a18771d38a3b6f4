/*
 * Runs the end-of-round screen and counts up the round's stats on it. Setting IsGameOver fires a
 * trigger on both of the controller's animators, stores the flag, and shows or hides the panel. On
 * showing, it plays the game-over music and waits for the controller's EndGame promise. It then
 * builds one tween sequence that drops the panel in and fades and counts each stat in turn. The
 * sequence is tagged with this component, so a later showing kills any earlier sequence that is
 * still running before it starts its own.
 */
using System.Globalization;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace SeldeTra.BigBroccoliBashApp
{
    public class LorviVoGameOver : MonoBehaviour
    {
        public bool IsGameOver
        {
            get { return _isGameOver; }
            set
            {
                // The triggers fire on every assignment, even when the value is unchanged, so the
                // false set at each restart always sends "Restart" to both animators.
                _controller.ProhyasAnimator.SetTrigger(value ? "GameOver" : "Restart");
                _controller.VambreAnimator.SetTrigger(value ? "GameOver" : "Restart");

                _isGameOver = value;
                ShowGameOverScreen(value);
            }
        }

        [SerializeField]
        private LorviVoMinigameController _controller;
        
        [SerializeField]
        [Header("Game Over Screen")]
        private GameObject _panel;
        
        [SerializeField]
        private RectTransform _panelGraphic;

        [SerializeField]
        private CanvasGroup _heightCanvasGroup;

        [SerializeField]
        private CanvasGroup _totalHeightCanvasGroup;

        [SerializeField]
        private CanvasGroup _totalPlaysCanvasGroup;

        [SerializeField]
        private CanvasGroup _cutSizeCanvasGroup;
        
        [SerializeField]
        private TextMeshProUGUI _header;

        [SerializeField]
        private TextMeshProUGUI _heightValue;
        
        [SerializeField]
        private TextMeshProUGUI _totalheightValue;

        [SerializeField]
        private TextMeshProUGUI _totalPlaysValue;
        
        [SerializeField]
        private TextMeshProUGUI _cutPercentageValue;

        private bool _isGameOver;

        private void Awake()
        {
            // The panel starts hidden so that the early-return check in ShowGameOverScreen sees it
            // inactive on the first game over.
            _panel.SetActive(false);
        }

        private void ShowGameOverScreen(bool value)
        {
            // A second true while the panel is already up is ignored, so the music and EndGame do
            // not run twice. A false always runs through and hides the panel.
            if (value && _panel.activeSelf) return;

            // The graphic is reset to y 425 on every call, so the drop tween toward y -570 always
            // starts from the same place.
            _panelGraphic.anchoredPosition = new Vector2(0, 425);

            _panel.SetActive(value);

            if (!value) return;

            _controller.Sounds.Play(LorviVoSounds.Music.GameOver);

            // The stats appear only once EndGame resolves. The controller resolves it even when
            // the backend call fails.
            _controller.EndGame().Done(ShowGameOverStats);
        }

        private void ShowGameOverStats()
        {
            // This stops any earlier sequence, which SetId(this) below tagged with this component,
            // so two sequences never write the same texts.
            DOTween.Kill(this);

            int currentScore = _controller.Score.CurrentScore;
            int totalScore = _controller.GetTotalScore();
            // This is the total from before this round. For example, a total of 500 with a round
            // score of 120 starts the counter at 380 and counts up to 500. It is clamped to 0 when
            // the total is below the round score.
            int fromScore = Mathf.Max(0, totalScore - currentScore);
            int totalPlays = _controller.GetTotalPlays();

            _heightValue.text = "0";
            _totalheightValue.text = fromScore.ToString();
            // The plays counter starts one below the total and ticks up in 0.1 s. For example, 7
            // plays shows 6 and then 7.
            _totalPlaysValue.text = Mathf.Max(0, totalPlays - 1).ToString();
            
            // All four groups start invisible, and each one fades in only when its turn comes in
            // the sequence.
            _heightCanvasGroup.alpha = 0;
            _totalHeightCanvasGroup.alpha = 0;
            _totalPlaysCanvasGroup.alpha = 0;
            _cutSizeCanvasGroup.alpha = 0;
            
            Sequence showStatsSequence = DOTween.Sequence();

            // The steps run one after another: a 0.3 s delay, a 0.7 s bounce drop, then for each
            // stat a 0.2 s fade, a counter sound and the count itself.
            showStatsSequence
                .Append(_panelGraphic.DOAnchorPos(new Vector2(0, -570), 0.7f, false).SetEase(Ease.OutBounce).SetDelay(0.3f))
                .Append(_heightCanvasGroup.DOFade(1, 0.2f))
                .AppendCallback(ScoreRattle)
                .Append(DOTween.To(x =>
                        {
                            // The tweened float is rounded before formatting, so 57.6 shows as
                            // "58".
                            _heightValue.text = Mathf.Round(x).ToString(CultureInfo.InvariantCulture);
                        },
                        0f, currentScore, 1f))
                .Append(_totalHeightCanvasGroup.DOFade(1, 0.2f))
                .AppendCallback(ScoreRattle)
                .Append(DOTween.To(x =>
                        {
                            _totalheightValue.text = Mathf.Round(x).ToString(CultureInfo.InvariantCulture);
                        },
                        fromScore, totalScore, 1f))
                .Append(_totalPlaysCanvasGroup.DOFade(1, 0.2f))
                .AppendCallback(ScoreRattle)
                .Append(DOTween.To(x =>
                        {
                            _totalPlaysValue.text = Mathf.Round(x).ToString(CultureInfo.InvariantCulture);
                        },
                        Mathf.Max(0, totalPlays - 1), totalPlays, .1f));

            int cutsize = _controller.GetCutsize();
            // The cut-size step has no counter sound before it, unlike the three counts above.
            showStatsSequence.Append(_cutSizeCanvasGroup.DOFade(1, 0.2f))
                .Append(DOTween.To(x =>
                        {
                            // TextMeshPro rich-text tags draw the percent sign as a subscript at
                            // 30% size.
                            _cutPercentageValue.text = $"{Mathf.Round(x).ToString(CultureInfo.InvariantCulture)}<sub><size=30%>%</size></sub>";
                        },
                        0f, cutsize, 0.5f));
            showStatsSequence.SetId(this).Play();
        }

        private void ScoreRattle()
        {
            _controller.Sounds.Play(LorviVoSounds.SFX.ScoreCounter);
        }
    }
}
