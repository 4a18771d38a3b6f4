/*
 * Drives an Animator's locked flag from every IIconLocker on this object or its children. The icon
 * counts as locked while any locker reports locked, and it is re-checked whenever one raises
 * LockedStateChanged. PopUnlock plays the unlock particles and sound.
 */
using System.Linq;
using UnityEngine;
using Zenject;
using SeldeTra.LaunchpadApp;

[RequireComponent(typeof(Animator))]
public class LockableIcon : MonoBehaviour
{
    [SerializeField]
    private SoundGroup _unlockStartSound;

    [SerializeField]
    private SoundGroup _unlockPopSound;

    [SerializeField]
    private ParticleSystem _unlockPopParticleSystem;

    [Inject]
    private SoundManager _soundManager;

    private readonly int _lockedBool = Animator.StringToHash("LockedBool");
    private IIconLocker[] _lockers;
    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        // Gathered once in Awake, so lockers added later are not tracked.
        _lockers = GetComponentsInChildren<IIconLocker>();
    }

    private void Start()
    {
        // Sets the initial state before subscribing, because a locker may never raise its event.
        UpdateLockedState();

        foreach (var locker in _lockers)
        {
            locker.LockedStateChanged += UpdateLockedState;
        }
    }

    private void OnDestroy()
    {
        foreach (var locker in _lockers)
        {
            if (locker == null)
                continue;

            locker.LockedStateChanged -= UpdateLockedState;
        }
    }

    private void UpdateLockedState()
    {
        var isLocked = _lockers.Any(l => l.IsLocked());
        _animator.SetBool(_lockedBool, isLocked);

    }

    public void PopUnlock()
    {
        _unlockPopParticleSystem.Play();
        _soundManager.PlaySfx(_unlockPopSound.GetClip());
    }
}
