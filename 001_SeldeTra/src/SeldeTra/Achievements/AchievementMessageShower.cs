/*
 * Shows a notification for every completed achievement by listening to AchievementCompleteSignal
 * from Start until OnDestroy.
 */
using UnityEngine;
using Zenject;
using Common.Signals;
using JetBrains.Annotations;
using Common.Content;

namespace SeldeTra.Achievements
{
    public class AchievementMessageShower : MonoBehaviour
    {
        [SerializeField]
        private NotificationController _notificationController;
        private AchievementCompleteSignal _achievementCompleteSignal;
        
        [Inject]
        void Construct(AchievementCompleteSignal achievementCompleteSignal)
        {
            _achievementCompleteSignal = achievementCompleteSignal;
        }

        void Start()
        {
            _achievementCompleteSignal.Event += HandleAchievementComplete;
        }
        
        void OnDestroy()
        {
            _achievementCompleteSignal.Event -= HandleAchievementComplete;
        }

        private void HandleAchievementComplete(Achievement achievement)
        {
            // The text is a fixed English string followed by the achievement name on a second
            // line; 3f is the duration argument passed to QueueMessage.
            _notificationController.QueueMessage(string.Format("Achievement Complete!\n{0}", achievement.Name), 3f);
        }
    }
}
