/*
 * Turns each trophy-complete signal into a queued notification. Its subscription lives from Start
 * to OnDestroy.
 */
using Common.Content;
using Common.Signals;
using UnityEngine;
using Zenject;

namespace SeldeTra.TrophiesApp
{
    public class TrophyMessageShower : MonoBehaviour
    {
        [SerializeField] private NotificationController _notificationController;

        [Inject] private TrophyCompleteSignal _trophyCompleteSignal;

        [Inject] private Localization.Localizer _localizer;

        private void Start()
        {
            _trophyCompleteSignal.Event += HandleTrophyComplete;
        }

        private void OnDestroy()
        {
            _trophyCompleteSignal.Event -= HandleTrophyComplete;
        }

        private void HandleTrophyComplete(Trophy trophy)
        {
            // The message has two lines, the localized header (falling back to "Trophy Complete!")
            // and then the trophy name, and 3f is passed as the second argument.
            _notificationController.QueueMessage(string.Format("{0}\n{1}", _localizer.GetValue("trophies_header_trophy_complete", "Trophy Complete!"), trophy.Name), 3f);
        }
    }
}
