/*
 * Shows the game-over panel and animates the finished run's stats. Setting IsGameOver fires
 * "GameOver" or "Restart" on both of the controller's animators, stores the flag and then shows or
 * hides the panel. On showing, it plays the game-over music and waits for the controller's EndGame
 * promise before it builds a DOTween sequence tagged with this component. In that sequence the
 * panel drops in, then each stat group fades in and counts up, with a counter sound before the
 * first three. _controller must be assigned before the setter first runs, since the setter reads
 * it straight away.
 */
using System.Globalization;
using DG.Tweening;
using UnityEngine;

public class LorviVoGameOver : MonoBehaviour
{
    [SerializeField]
    private LorviVoMinigameController _controller;

    [Header("Game Over Screen")]
    [SerializeField]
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
    private TMPro.TextMeshProUGUI _header;

    [SerializeField]
    private TMPro.TextMeshProUGUI _heightValue;

    [SerializeField]
    private TMPro.TextMeshProUGUI _totalheightValue;

    [SerializeField]
    private TMPro.TextMeshProUGUI _totalPlaysValue;

    [SerializeField]
    private TMPro.TextMeshProUGUI _cutPercentageValue;

    private bool _isGameOver;

    public bool IsGameOver
    {
        get
        {
            return _isGameOver;
        }
        set
        {
            // Both triggers fire on every set, even when the value has not changed.
            _controller.ProhyasAnimator.SetTrigger(value ? "GameOver" : "Restart");
            _controller.VambreAnimator.SetTrigger(value ? "GameOver" : "Restart");
            _isGameOver = value;
            ShowGameOverScreen(value);
        }
    }

    void Awake()
    {
        _panel.SetActive(false);
    }

    private void ShowGameOverScreen(bool value)
    {
		// Returning here keeps a repeated true set from replaying the music and calling EndGame
		// again while the panel is already up.
		if (value && _panel.activeSelf)
		{
			return;
		}

        // Moves the graphic back to its start position on every show or hide, so each drop-in
        // tween begins at y 425 and ends at y -570.
        _panelGraphic.anchoredPosition = new Vector2(0, 425);
        _panel.SetActive(value);

        if (!value)
        {
            return;
        }

        _controller.Sounds.Play(LorviVoSounds.Music.GameOver);
        // The stats animate only after EndGame's promise resolves, which it also does when the
        // backend call fails.
        _controller.EndGame().Done(ShowGameOverStats);
    }

    private void ShowGameOverStats()
    {
        // Kills any earlier sequence with this id so that two sequences never write the same texts
        // at once.
        DOTween.Kill(this);

        int score = _controller.Score.CurrentScore;
        int total = _controller.GetTotalScore();
        // nextStart is the total before this run. For example, a total of 500 and a score of 120
        // give 380, which then counts up to 500. It is clamped at 0 when the total is below the
        // score.
        int nextStart = Mathf.Max(0, total - score);
        int totalPlays = _controller.GetTotalPlays();

        _heightValue.text = "0";
        _totalheightValue.text = nextStart.ToString();
        // Shows the play count before this run: with 7 plays the text starts at 6 and ticks to 7
        // in 0.1 seconds.
        _totalPlaysValue.text = Mathf.Max(0, totalPlays - 1).ToString();

        // Each group stays hidden until its own fade step in the sequence.
        _heightCanvasGroup.alpha = 0;
        _totalHeightCanvasGroup.alpha = 0;
        _totalPlaysCanvasGroup.alpha = 0;
        _cutSizeCanvasGroup.alpha = 0;

        var sequence = DOTween.Sequence();
        
        sequence.Append(_panelGraphic.DOAnchorPos(new Vector2(0, -570), 0.7f).SetEase(Ease.OutBounce).SetDelay(0.3f));
        
        sequence.Append(_heightCanvasGroup.DOFade(1, 0.2f));
        sequence.AppendCallback(ScoreRattle);
        sequence.Append(DOTween.To(x => { _heightValue.text = Mathf.Round(x).ToString(CultureInfo.InvariantCulture); }, 0, score, 1f));

        sequence.Append(_totalHeightCanvasGroup.DOFade(1, 0.2f));
        sequence.AppendCallback(ScoreRattle);
        sequence.Append(DOTween.To(x => { _totalheightValue.text = Mathf.Round(x).ToString(CultureInfo.InvariantCulture); }, nextStart, total, 1f));
        
        sequence.Append(_totalPlaysCanvasGroup.DOFade(1, 0.2f));
        sequence.AppendCallback(ScoreRattle);
        sequence.Append(DOTween.To(x => { _totalPlaysValue.text = Mathf.Round(x).ToString(CultureInfo.InvariantCulture); }, Mathf.Max(0, totalPlays - 1), totalPlays, 0.1f));

        int amount = _controller.GetCutsize();
        sequence.Append(_cutSizeCanvasGroup.DOFade(1, 0.2f));
        // This is the only stat counted without a rattle sound. The percent sign is drawn as a
        // small subscript after the rounded number.
        sequence.Append(DOTween.To(x => { _cutPercentageValue.text = string.Format("{0}<sub><size=30%>%</size></sub>", Mathf.Round(x).ToString(CultureInfo.InvariantCulture)); }, 0, amount, 0.5f));
        
        sequence.SetId(this).Play();
    }

    private void ScoreRattle()
    {
        _controller.Sounds.Play(LorviVoSounds.SFX.ScoreCounter);
    }
}
