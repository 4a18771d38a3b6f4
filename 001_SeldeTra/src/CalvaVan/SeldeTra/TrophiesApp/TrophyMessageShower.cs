/*
 * Queues an on-screen notification with the trophy's name each time TrophyController fires
 * TrophyCompleteSignal.
 */
using CalvaVan.Common.Signals;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.TrophiesApp
{
    public class TrophyMessageShower : MonoBehaviour
    {
        [SerializeField]
        private NotificationController _notificationController;

        private TrophyCompleteSignal _trophyCompleteSignal;

        [Inject]
        private void Construct(TrophyCompleteSignal trophyCompleteSignal)
        {
            _trophyCompleteSignal = trophyCompleteSignal;
        }

        private void Start()
        {
            // Start uses the signal that Construct injected, and OnDestroy removes the handler, so
            // messages are only queued while this object exists.
            _trophyCompleteSignal.Event += HandleTrophyComplete;
        }

        private void OnDestroy()
        {
            _trophyCompleteSignal.Event -= HandleTrophyComplete;
        }

        private void HandleTrophyComplete(Trophy trophy)
        {
            _notificationController.QueueMessage($"Trophy Complete!\n{trophy.Name}", 3.0f);
        }
    }
}
