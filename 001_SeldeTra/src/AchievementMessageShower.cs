/*
 * Shows a notification naming each completed achievement. Construct stores the injected signal,
 * Start subscribes the handler and OnDestroy removes it, so injection must happen before Start.
 */
using CalvaVan.Common.Signals;
using CalvaVan.SeldeTra.Achievements;
using UnityEngine;
using Zenject;

public class AchievementMessageShower : MonoBehaviour
{

    [SerializeField]
    NotificationController _notificationController;
    AchievementCompleteSignal _achievementCompleteSignal;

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

    void HandleAchievementComplete(Achievement achievement)
    {
        // The message is a fixed heading line followed by the achievement name, queued for 3
        // seconds.
        _notificationController.QueueMessage(string.Format("Achievement Complete!\n{0}", achievement.Name), 3.0f);
    }

}
