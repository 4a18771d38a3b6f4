using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace SeldeTra
{
    /// <summary>
    /// Shows queued messages one at a time on its panel, each for the seconds it was queued with,
    /// and hides the panel once the queue is empty.
    /// </summary>
    public class NotificationController : MonoBehaviour
    {
        [SerializeField] private GameObject _panel;
        [SerializeField] private TMP_Text _text;

        private readonly Queue<KeyValuePair<string, float>> _messages = new Queue<KeyValuePair<string, float>>();
        private bool _isShowing;

        public void QueueMessage(string message, float seconds)
        {
            _messages.Enqueue(new KeyValuePair<string, float>(message, seconds));
            if (!_isShowing)
            {
                StartCoroutine(ShowMessages());
            }
        }

        private IEnumerator ShowMessages()
        {
            _isShowing = true;
            while (_messages.Count > 0)
            {
                var message = _messages.Dequeue();
                _text.text = message.Key;
                _panel.SetActive(true);
                yield return new WaitForSeconds(message.Value);
            }
            _panel.SetActive(false);
            _isShowing = false;
        }
    }
}
