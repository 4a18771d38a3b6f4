/*
 * Runs the level-reveal slot machine: one reel per power-up is filled and spun, then a coroutine
 * counts up to the player's level and stops the reels one by one in proportion to the count. Start
 * fills each active column with the same padded item list and a different target index, and locks
 * the unused columns. Update records a tap or click only while the coroutine has switched on input
 * checking, and the coroutine reads that flag on each level step to jump to the final level.
 * OnEnable resets the label and the opacity that Hide later fades out.
 */
namespace SeldeTra.BigBroccoliBashApp
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using Common.User;
    using DG.Tweening;
    using Localization;
    using TMPro;
    using UnityEngine;
    using Zenject;

    public class LorviVoSlotMachine : MonoBehaviour
    {
        [SerializeField]
        private LorviVoMinigameController _controller;
        [SerializeField]
        private RectTransform[] _contentFields;
        [SerializeField]
        private LorviVoSlotMachineItem _scrollPrefab;
        [SerializeField]
        private TextMeshProUGUI _infoText;

        private int _totalWheels;
        private bool _checkForInput;
        private bool _hasInput;

        [Inject]
        private PlayerController _playerController;
        [Inject]
        private Localizer _localizer;

        private CanvasGroup _canvasGroup;

        private void Start()
        {
            var items = _controller.ObjectManager.PowerUps;
            _totalWheels = items.Length;

            var columnItems = new List<LorviVoItem>(items);
            // The list is padded with randomly chosen power-ups until it has at least four
            // entries, matching the four-slot item array that each column fills.
            while (columnItems.Count < 4)
            {
                var item = items[UnityEngine.Random.Range(0, items.Length)];
                columnItems.Add(item);
            }
            for (var i = 0; i < _totalWheels; i++)
            {
                // Column i is told to land on its child i, which shows power-up i, so each reel
                // ends on a different power-up.
                _contentFields[i].GetComponent<LorviVoSlotMachineColumn>().Initialize(columnItems, i);
            }
            // Columns beyond the number of power-ups are emptied and shown locked.
            for (var i = _totalWheels; i < _contentFields.Length; i++)
            {
                _contentFields[i].GetComponent<LorviVoSlotMachineColumn>().Clear();
            }
        }

        private void OnEnable()
        {
            _infoText.text = _localizer["broccolibash_label_level"].WithParam("level", "1");
            _infoText.transform.localScale = Vector3.one;
            // The CanvasGroup is fetched here, so Hide only works after the object has been
            // enabled once.
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 1f;
        }

        private void Update()
        {
            if (_checkForInput)
            {
                // Any active touch, or a left-button press in this frame, counts as a request to
                // skip.
                if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
                {
                    _hasInput = true;
                }
            }
        }

        public IEnumerator ScrollToTargetRoutine()
        {
            _checkForInput = true;

            var playerLevel = 0;
            var wait = new WaitForSeconds(0.1f);
            var puchScale = Vector3.one * 0.8f;
            var wheel = 0;
            var level = _playerController.GetLevel();
            // addition is the span of levels that each wheel covers. Example: level 10 with 3
            // wheels gives 3.33, so the wheels stop when the count reaches 4, 7 and 10.
            var addition = level / (float)_totalWheels;
            var count = addition;
            _controller.Sounds.Play(LorviVoSounds.SFX.SlotMachineReelSpin);
            // With a level of 0 the loop body never runs and this loop stops no wheel.
            while (playerLevel < level)
            {
                yield return wait;
                playerLevel++;
                _infoText.text = _localizer["broccolibash_label_level"].WithParam("level", playerLevel);
                _infoText.transform.DOPunchScale(puchScale, 0.1f);
                // The 0.001 margin absorbs float rounding, so a step landing on a multiple still
                // stops its wheel (10 against 9.999…). A loop instead of an if lets several wheels
                // stop in one step when addition is below 1; for example, level 2 with 4 wheels
                // stops two wheels per step.
                while (playerLevel >= count - 0.001f)
                {
                    count += addition;
                    _contentFields[wheel].GetComponent<LorviVoSlotMachineColumn>().Stop();
                    wheel++;
                }
                // On a tap the label jumps to the final level, every wheel not yet stopped is told
                // to stop (Stop ignores columns that are not spinning), and the routine ends after
                // one more frame.
                if (_hasInput)
                {
                    _infoText.text = _localizer["broccolibash_label_level"].WithParam("level", level);
                    for (var i = wheel; i < _contentFields.Length; i++)
                    {
                        _contentFields[i].GetComponent<LorviVoSlotMachineColumn>().Stop();
                    }
                    _checkForInput = false;
                    _hasInput = false;
                    yield return null;
                    yield break;
                }
            }
            _checkForInput = false;
            yield return null;
        }

        public void Hide()
        {
            // Fades over 0.2 seconds; the object stays active.
            _canvasGroup.DOFade(0f, 0.2f);
        }
    }
}
