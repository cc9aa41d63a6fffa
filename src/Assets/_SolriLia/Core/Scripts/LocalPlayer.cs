using Photon.Pun;
using UnityEngine;

namespace Meldator.Core
{
    /// <summary>
    /// The player on this client.
    /// </summary>
    public class LocalPlayer : MonoBehaviour
    {
        /// <summary>
        /// It is not assigned here; it stays null until the builder sets it.
        /// </summary>
        public PhotonView PhotonView { get; set; }
    }
}
