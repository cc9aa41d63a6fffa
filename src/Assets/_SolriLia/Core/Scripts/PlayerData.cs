using Photon.Pun;
using UnityEngine;

namespace Meldator.Core
{
    /// <summary>
    /// A player on another client.
    /// </summary>
    public class PlayerData : MonoBehaviour
    {
        /// <summary>
        /// It is a field, unlike LocalPlayer's property, and stays null until it is assigned.
        /// </summary>
        public PhotonView photonView;
    }
}
