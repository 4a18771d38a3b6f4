/*
 * Runs the level slot machine. Start fills each used column with the controller's power-ups,
 * padding the list to four entries with random repeats, and locks every column past the power-up
 * count. ScrollToTargetRoutine counts the shown level up from 0 to the player's level and stops
 * wheels at evenly spaced fractions of that level. A tap or click during the count jumps to the
 * final level and stops every remaining column. Update only records input while the routine is
 * running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Zenject;
using CalvaVan.Common.User;

public class LorviVoSlotMachine : MonoBehaviour {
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

  private PlayerController _playerController;
  private CanvasGroup _canvasGroup;

  [Inject]
  private void Construct(PlayerController playerController) {
    _playerController = playerController;
    _canvasGroup = GetComponent<CanvasGroup>();
  }
  
  private void Start() {
    var powerUps = _controller.ObjectManager.PowerUps;
    _totalWheels = powerUps.Length;

    var items = new List<LorviVoItem>(powerUps);
    // Each column reads one item per child row, so the list is padded to four entries.
    while (items.Count < 4) {
      var powerUp = powerUps[Random.Range(0, powerUps.Length)];
      items.Add(powerUp);
    }

    for (int i = 0; i < _totalWheels; i++) {
      // Passing i as the target index makes column i settle on power-up i.
      _contentFields[i].GetComponent<LorviVoSlotMachineColumn>().Initialize(items, i);
    }

    for (int i = _totalWheels; i < _contentFields.Length; i++) {
      _contentFields[i].GetComponent<LorviVoSlotMachineColumn>().Clear();
    }
  }

  private void OnEnable() {
    _infoText.text = $"Level {1}";
    // Resets what earlier runs changed: punch tweens may leave the scale off, and Hide faded the
    // alpha to zero.
    _infoText.transform.localScale = Vector3.one;
    _canvasGroup.alpha = 1;
  }

  private void Update() {
    if (_checkForInput) {
      if (Input.touchCount > 0 || Input.GetMouseButtonDown(0)) {
        _hasInput = true;
      }
    }
  }

  public IEnumerator ScrollToTargetRoutine() {
    _checkForInput = true;
    int playerLevel = 0;
    var wait = new WaitForSeconds(0.1f);
    var puchScale = Vector3.one * 0.8f;
    int wheel = 0;
    int level = _playerController.GetLevel();
    // With level 6 and 3 wheels, addition is 2, so wheels stop at levels 2, 4 and 6.
    float addition = (float)level / _totalWheels;
    float count = addition;

    _controller.Sounds.Play(LorviVoSounds.SFX.SlotMachineReelSpin);

    while (playerLevel < level) {
      yield return wait;

      playerLevel++;
      _infoText.text = $"Level {playerLevel}";
      _infoText.transform.DOPunchScale(puchScale, .1f, 10, 1f);

      // When addition is below 1, several wheels can stop in one step: level 2 with 4 wheels gives
      // 0.5, so reaching level 1 stops two wheels. The 0.001 tolerance absorbs float drift, so the
      // last wheel still stops at the final level.
      while (playerLevel >= count - 0.001f) {
        count += addition;
        _contentFields[wheel].GetComponent<LorviVoSlotMachineColumn>().Stop();
        wheel++;
      }

      if (_hasInput) {
        _infoText.text = $"Level {level}";

        for (int i = wheel; i < _contentFields.Length; i++) {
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

  public void Hide() {
    _canvasGroup.DOFade(0f, 0.2f);
  }
}
