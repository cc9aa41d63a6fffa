using System;
using Meldator.Core;
using Photon.Pun;
using UnityEngine;

namespace Meldator.PhotoCamera
{
    /// <summary>
    /// Holds references to game objects that are required to update the local or
    /// remote state of a photo camera.
    /// </summary>
    public class PhotoCameraData : MonoBehaviour
    {

        // The trigger button is a slider, so we consider it pressed at this threshold.
        public float takePhotoTriggerLimit = 0.8f;

        // Which player is currently holding the camera.
        [HideInInspector] public int heldBy = PhotoCameraHandler.NO_HOLDER;

        public GrabbableData grabbable;
        public Camera targetCamera;

        // References to scene objects to be updated when player interacts with
        // the camera.
        public Transform cameraModelTransform;
        public Transform cameraRootTransform;
        public Animator buttonAnimator;
        /// <summary>
        /// IsMine decides whether this client may send the photo RPC and whether it takes the
        /// high-res or low-res snapshot.
        /// </summary>
        public PhotonView photonView;
        public Rigidbody myRigidbody;

        // Renderer onto which the local photo gets displayed.
        [HideInInspector] public Renderer localPictureRenderer;

        // Renderer onto which the photo taken by a remote holder gets displayed.
        [HideInInspector] public Renderer remotePictureRenderer;

        // The left or right camera model is shown depending on which hand the player is holding it.
        [HideInInspector] public bool isLeft;

        // Invoked when the reset camera UI RPC arrives.
        [HideInInspector] public Action resetCameraUIRPC;

        // Invoked when the take picture RPC arrives.
        [HideInInspector] public Action takePictureRPC;

        /// <summary>
        /// Created in Start (local 1080x1080, remote 640x640) and destroyed in Stop.
        /// </summary>
        [HideInInspector] public RenderTexture localRenderTexture;
        [HideInInspector] public RenderTexture remoteRenderTexture;

        // Last photo taken by this client.
        [HideInInspector] public Texture2D localPicture;
        /// <summary>
        /// Last photo taken while another player owned the camera.
        /// </summary>
        [HideInInspector] public Texture2D remotePicture;

        // While the user holds the trigger, don't let them take another photo.
        [HideInInspector] public bool buttonWasPressed;

        // While the UI is busy, don't let the client take a photo.
        [HideInInspector] public bool uiBusy;

        /// <summary>
        /// The handler sends this by name through nameof, so renaming it keeps both sides in step.
        /// The action is null before Start and after Stop, so a late RPC does nothing.
        /// </summary>
        [PunRPC]
        public void MeldatorResetCameraUIRPC()
        {
            resetCameraUIRPC?.Invoke();
        }

        [PunRPC]
        public void MeldatorTakePictureRPC()
        {
            takePictureRPC?.Invoke();
        }

    }
}
