using System;

namespace SeldeTra.LaunchpadApp
{
    /// <summary>
    /// A reason for a launchpad icon to stay locked; LockableIcon rechecks on LockedStateChanged.
    /// </summary>
    public interface IIconLocker
    {
        event Action LockedStateChanged;

        bool IsLocked();
    }
}
