// Stand-in for Photon PUN (Photon.Pun), the game's network, which is not to be
// had here: only the members that this project calls. There is no server.
using System;
using System.Reflection;
using UnityEngine;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute
    {
    }

    public enum RpcTarget
    {
        All
    }

    public class PhotonView : MonoBehaviour
    {
        // As the room would give them.
        public bool IsMine { get; set; }
        public int ControllerActorNr { get; set; }

        // Runs the [PunRPC] method of that name on the components of this
        // object, as Photon does on the sender's own client for RpcTarget.All.
        public void RPC(string methodName, RpcTarget target)
        {
            foreach (var component in gameObject.components.ToArray())
            {
                MethodInfo method = component.GetType().GetMethod(methodName);
                // Only public methods are found; Photon also calls private [PunRPC] methods.
                if (method != null && method.IsDefined(typeof(PunRPC)))
                {
                    method.Invoke(component, null);
                }
            }
        }
    }
}
