using System;
using UnityEngine;

namespace Meldator.Core
{
    /// <summary>
    /// An object that players can grab. Its callbacks are raised by the
    /// GrabbableHandler it is registered with.
    /// </summary>
    public class GrabbableData : MonoBehaviour
    {
        // The local player grabbed it, with the left hand when true.
        public Action<LocalPlayer, bool> OnGrabBegin;
        /// <summary>
        /// No hand is passed on release; IsHeldInLeft still holds the hand of the last grab.
        /// </summary>
        public Action<LocalPlayer> OnGrabEnd;

        // A remote player grabbed it, with the left hand when true.
        public Action<PlayerData, bool> OnRemoteGrabBegin;
        public Action OnRemoteGrabEnd;

        // Set before a grab begin is raised.
        public bool IsHeldInLeft { get; internal set; }

        /// <summary>
        /// After this a grab raises nothing, though IsHeldInLeft is still updated.
        /// </summary>
        public void RemoveAllDelegates()
        {
            OnGrabBegin = null;
            OnGrabEnd = null;
            OnRemoteGrabBegin = null;
            OnRemoteGrabEnd = null;
        }
    }
}
