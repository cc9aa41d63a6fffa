/*
 * Forwards grab and release events only to registered grabbables. Each of the four entry points
 * does nothing for a grabbable that is not in the list, and otherwise invokes the matching
 * delegate if one is set. The begin methods store the hand in IsHeldInLeft before invoking, so a
 * handler can already read it; the end methods leave it as it was.
 */
using System.Collections.Generic;

namespace Meldator.Core
{
    /// <summary>
    /// Grabs and releases the registered grabbables as the hand input and
    /// the network report it.
    /// </summary>
    public class GrabbableHandler
    {
        private readonly List<GrabbableData> grabbables = new List<GrabbableData>();

        public void RegisterGrabbableInstance(GrabbableData grabbable)
        {
            // Nothing removes entries. Registering twice adds a duplicate, but since events only
            // test Contains, each event still fires once.
            grabbables.Add(grabbable);
        }

        public void GrabBegin(GrabbableData grabbable, LocalPlayer localPlayer, bool isLeft)
        {
            if (grabbables.Contains(grabbable))
            {
                grabbable.IsHeldInLeft = isLeft;
                grabbable.OnGrabBegin?.Invoke(localPlayer, isLeft);
            }
        }

        public void GrabEnd(GrabbableData grabbable, LocalPlayer localPlayer)
        {
            if (grabbables.Contains(grabbable))
            {
                grabbable.OnGrabEnd?.Invoke(localPlayer);
            }
        }

        public void RemoteGrabBegin(GrabbableData grabbable, PlayerData remotePlayer, bool isLeft)
        {
            if (grabbables.Contains(grabbable))
            {
                grabbable.IsHeldInLeft = isLeft;
                grabbable.OnRemoteGrabBegin?.Invoke(remotePlayer, isLeft);
            }
        }

        public void RemoteGrabEnd(GrabbableData grabbable)
        {
            if (grabbables.Contains(grabbable))
            {
                grabbable.OnRemoteGrabEnd?.Invoke();
            }
        }
    }
}
