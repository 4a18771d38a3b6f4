/*
 * Icon locker that keeps an icon locked during the tutorial until the current job step reaches the
 * serialized step. Once the tutorial job is complete, IsLocked returns false.
 */
using System;
using SeldeTra.Tutorial;
using UnityEngine;
using Zenject;

namespace SeldeTra.LaunchpadApp
{
    [RequireComponent(typeof(LockableIcon))]
    public class TutorialLock : MonoBehaviour, IIconLocker
    {
        [SerializeField]
        private int _activeAtTutorialStep;

        [Inject]
        private TutorialController _tutorialController;

        public event Action LockedStateChanged;

        public bool IsLocked()
        {
            return !_tutorialController.HasCompletedTutorialJob && _tutorialController.CurrentJobStep < _activeAtTutorialStep;
        }
    }
}
