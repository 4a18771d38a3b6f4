/*
 * Holds the current score and shows it zero-padded to at least three digits, so 7 displays as 007.
 */
using UnityEngine;
using TMPro;

public class LorviVoScore : MonoBehaviour {
  [SerializeField]
  private TMP_Text _scoreText;

  public int CurrentScore { get; private set; }

  public void Restart() {
    UpdateScore(0);
  }

  public void Add(int amount) {
    UpdateScore(CurrentScore + amount);
  }
  
  private void UpdateScore(int amount) {
    CurrentScore = amount;
    _scoreText.text = amount.ToString("D3");
  }
}
