/*
 * Holds the running score and writes every change into a text field, zero-padded to at least three
 * digits.
 */
namespace SeldeTra.BigBroccoliBashApp
{
    using TMPro;
    using UnityEngine;

    public class LorviVoScore : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _scoreText;
        public int CurrentScore { get; private set; }

        public void Restart()
        {
            UpdateScore(0);
        }

        public void Add(int amount)
        {
            UpdateScore(CurrentScore + amount);
        }

        private void UpdateScore(int amount)
        {
            CurrentScore = amount;
            // "D3" pads to three digits: 7 shows as 007, while 1234 keeps all four digits.
            _scoreText.text = amount.ToString("D3");
        }
    }
}
