/*
 * Drives a set of grabbable, networked photo cameras. Start wires each camera's grab events and
 * RPC callbacks to this handler by array index and allocates its render targets. Tick then polls
 * the holder's trigger each frame and, on the owning client, sends a take-picture RPC to all
 * clients. Each client's TakePicture renders the camera's view at high resolution if it owns the
 * camera and at low resolution otherwise, and shows it on the matching renderer. Stop detaches the
 * RPC callbacks and destroys the textures, so the order of calls is Start, then Tick per frame,
 * then Stop.
 */
using System;
using Meldator.Core;
using Photon.Pun;
using UnityEngine;

namespace Meldator.PhotoCamera
{
    public class PhotoCameraHandler
    {
        /// <summary>
        /// Supplies the trigger pull for any holder, local or remote, and is told before each
        /// capture.
        /// </summary>
        private readonly IPhotoCameraListener photoCameraListener;

        private readonly IPhotoCameraTracking tracking;

        /// <summary>
        /// Cameras are addressed by their index into this array, which is also the index passed to
        /// every public event.
        /// </summary>
        private readonly PhotoCameraData[] cameraDataArray;

        // Reused to set the picture texture on renderers.
        private MaterialPropertyBlock materialPropertyBlock;

        /// <summary>
        /// Per-hand model scales, set in Start and applied in OnGrabbed; leftScale is rightScale
        /// with x negated.
        /// </summary>
        private Vector3 leftScale, rightScale;

        public Action<int> onCameraSetup;
        /// <summary>
        /// The bool is true for a local grab or release and false for a remote one; for
        /// onTakePicture it is true when this client owns the camera and took the high-resolution
        /// picture.
        /// </summary>
        public Action<int, bool> onCameraGrabBegin, onCameraGrabEnd, onTakePicture;
        public Action<int> onCameraReset;

        private GrabbableHandler grabbableHandler;

        /// <summary>
        /// Hashed once so Tick can set the animator parameter each frame without a string lookup.
        /// </summary>
        private static readonly int buttonHash = Animator.StringToHash("ButtonPress");

        // Higher resolution picture taken by the camera's owner.
        private const int LOCAL_PICTURE_WIDTH = 1080;
        private const int LOCAL_PICTURE_HEIGHT = 1080;

        // Lower resolution picture taken when the camera is owned by another player.
        private const int REMOTE_PICTURE_WIDTH = 640;
        private const int REMOTE_PICTURE_HEIGHT = 640;

        /// <summary>
        /// Stored in heldBy while nobody holds a camera; Tick skips such cameras entirely.
        /// </summary>
        internal const int NO_HOLDER = -1;

        public PhotoCameraHandler(IPhotoCameraListener photoCameraListener, PhotoCameraData[] cameraDataArray, IPhotoCameraTracking tracking, GrabbableHandler grabbableHandler)
        {
            this.cameraDataArray = cameraDataArray;
            this.grabbableHandler = grabbableHandler;
            this.tracking = tracking;
            this.photoCameraListener = photoCameraListener;
            // Created once and reused by SetTexture for every renderer.
            materialPropertyBlock = new MaterialPropertyBlock();
        }

        /// <summary>
        /// Set up all cameras: register their grabbables, hook up their events
        /// and create their render textures and pictures.
        /// </summary>
        public void Start()
        {
            for (int i = 0; i < cameraDataArray.Length; i++)
            {
                // Copied per iteration so each lambda below captures its own index rather than the
                // shared loop variable.
                int cameraIndex = i;
                PhotoCameraData currentCamera = cameraDataArray[cameraIndex];
                grabbableHandler.RegisterGrabbableInstance(currentCamera.grabbable);

                // Example: a local scale of (1, 1, 1) gives rightScale (1, 1, 1) and leftScale
                // (-1, 1, 1), mirroring the model for the left hand.
                leftScale = rightScale = currentCamera.transform.localScale;
                leftScale.x = -rightScale.x;

                currentCamera.grabbable.OnGrabBegin += (avatar, _) => OnLocalGrabBegin(cameraIndex, avatar);
                currentCamera.grabbable.OnRemoteGrabBegin += (avatar, _) => OnRemoteGrabBegin(cameraIndex, avatar);

                currentCamera.grabbable.OnGrabEnd += (_) => OnLocalGrabEnd(cameraIndex);
                currentCamera.grabbable.OnRemoteGrabEnd += () => OnRemoteGrabEnd(cameraIndex);

                // RPCs arriving on PhotoCameraData are routed back here with this camera's index.
                currentCamera.resetCameraUIRPC = () => Reset(cameraIndex);
                currentCamera.takePictureRPC = () => TakePicture(cameraIndex);

                // The owner's capture is 1080x1080 with a 24-bit depth buffer; the Texture2D has
                // the same size so ReadPixels can copy the whole target.
                currentCamera.localRenderTexture = new RenderTexture(LOCAL_PICTURE_WIDTH, LOCAL_PICTURE_HEIGHT, 24);
                currentCamera.localPicture = new Texture2D(LOCAL_PICTURE_WIDTH, LOCAL_PICTURE_HEIGHT, TextureFormat.RGB24, false);

                currentCamera.remoteRenderTexture = new RenderTexture(REMOTE_PICTURE_WIDTH, REMOTE_PICTURE_HEIGHT, 24);
                currentCamera.remotePicture = new Texture2D(REMOTE_PICTURE_WIDTH, REMOTE_PICTURE_HEIGHT);
                
                // Fires before the initial Reset, so subscribers see onCameraSetup for an index
                // before any onCameraReset for it.
                onCameraSetup?.Invoke(cameraIndex);
                currentCamera.uiBusy = false;
                Reset(cameraIndex);
            }
        }

        /// <summary>
        /// An index outside the array throws IndexOutOfRangeException, as in the two setters below.
        /// </summary>
        public PhotoCameraData GetPhotoCameraData(int cameraIndex)
        {
            return cameraDataArray[cameraIndex];
        }

        /// <summary>
        /// Set the renderer on which the local picture of the camera is shown.
        /// </summary>
        public void SetLocalPictureRenderer(int cameraIndex, Renderer renderer)
        {
            // Must be set before this client takes a picture with a camera it owns, since
            // TakePicture passes it straight to SetTexture.
            cameraDataArray[cameraIndex].localPictureRenderer = renderer;
        }

        public void SetRemotePictureRenderer(int cameraIndex, Renderer renderer)
        {
            // Used by TakePicture on clients that don't own the camera.
            cameraDataArray[cameraIndex].remotePictureRenderer = renderer;
        }

        private void OnLocalGrabBegin(int cameraIndex, LocalPlayer localPlayer)
        {
            // This actor number is what Tick hands back to OnCheckForButtonPress to read the
            // holder's trigger.
            OnGrabbed(cameraIndex, localPlayer.PhotonView.ControllerActorNr);
            onCameraGrabBegin?.Invoke(cameraIndex, true);
        }

        private void OnLocalGrabEnd(int cameraIndex)
        {
            // Clearing the holder stops Tick from polling or firing for this camera until the next
            // grab.
            cameraDataArray[cameraIndex].heldBy = NO_HOLDER;
            onCameraGrabEnd?.Invoke(cameraIndex, true);
            Reset(cameraIndex);
        }

        private void OnRemoteGrabBegin(int cameraIndex, PlayerData remotePlayer)
        {
            OnGrabbed(cameraIndex, remotePlayer.photonView.ControllerActorNr);
            onCameraGrabBegin?.Invoke(cameraIndex, false);
        }

        private void OnRemoteGrabEnd(int cameraIndex)
        {
            cameraDataArray[cameraIndex].heldBy = NO_HOLDER;
            onCameraGrabEnd?.Invoke(cameraIndex, false);
            Reset(cameraIndex);
        }

        // Local and remote grabs set the same state: the holder, the hand
        // and the mirrored model scale.
        private void OnGrabbed(int cameraIndex, int heldBy)
        {
            var currentPhotoCameraData = cameraDataArray[cameraIndex];
            currentPhotoCameraData.heldBy = heldBy;
            currentPhotoCameraData.isLeft = currentPhotoCameraData.grabbable.IsHeldInLeft;
            // The hand is read from the grabbable at grab time, so a camera taken in the left hand
            // gets the mirrored scale.
            currentPhotoCameraData.cameraModelTransform.localScale = currentPhotoCameraData.isLeft ? leftScale : rightScale;
        }

        // We still need to update the button animation even if the camera
        // is being held by a remote player.
        public void Tick()
        {
            for (int i = 0; i < cameraDataArray.Length; i++)
            {
                var currentCamera = cameraDataArray[i];
                if (currentCamera.heldBy != NO_HOLDER)
                {
                    // Polled for local and remote holders alike, so every client animates the
                    // button.
                    float triggerValue = photoCameraListener.OnCheckForButtonPress(currentCamera.heldBy, currentCamera.isLeft);
                    currentCamera.buttonAnimator.SetFloat(buttonHash, triggerValue);

                    // Example with the default limit 0.8: readings 0.5, 0.85, 0.9, 0.6, 0.82 fire
                    // on 0.85 and 0.82 only, because the trigger must drop below the limit before
                    // it can fire again.
                    bool buttonIsPressed = triggerValue >= currentCamera.takePhotoTriggerLimit;
                    // Only the client that owns the camera's PhotonView sends the RPC, and a busy
                    // UI blocks it; the RPC targets all clients, this one included, and each of
                    // them then runs TakePicture.
                    if (!currentCamera.uiBusy && currentCamera.photonView.IsMine && buttonIsPressed && !currentCamera.buttonWasPressed)
                    {
                        currentCamera.photonView.RPC(nameof(PhotoCameraData.MeldatorTakePictureRPC), RpcTarget.All);

                        // Tracking should only be done for the local
                        // player, since each user's analytics are local.
                        tracking.TrackTakePhoto();
                    }

                    // We read this in the next frame.
                    currentCamera.buttonWasPressed = buttonIsPressed;
                }
            }
        }

        // Take a picture of what the camera sees and show it on the
        // matching picture renderer.
        private void TakePicture(int cameraIndex)
        {
            PhotoCameraData currentCamera = cameraDataArray[cameraIndex];
            // Called before any rendering, so the listener acts ahead of this frame's capture.
            photoCameraListener.OnBeforeCaptureFrame(currentCamera.cameraModelTransform);

            // Notify the trigger handler listener.
            PhotoCameraTriggerHandler.OnCameraTakePhoto(currentCamera.transform);

            // If I own the camera, I'll take a hi-res snapshot.
            if (currentCamera.photonView.IsMine)
            {
                // ReadPixels copies from the active render target, so the camera renders into its
                // texture and that texture is made active before the read.
                currentCamera.targetCamera.targetTexture = currentCamera.localRenderTexture;
                currentCamera.targetCamera.Render();
                RenderTexture.active = currentCamera.localRenderTexture;
                currentCamera.localPicture.ReadPixels(new Rect(0, 0, LOCAL_PICTURE_WIDTH, LOCAL_PICTURE_HEIGHT), 0, 0);
                // Apply uploads the read pixels to the GPU; until it runs, the renderer would not
                // show the new picture.
                currentCamera.localPicture.Apply(updateMipmaps: true);

                SetTexture(currentCamera.localPicture, currentCamera.localPictureRenderer);
                onTakePicture?.Invoke(cameraIndex, true);
            }

            // Otherwise, someone else owns the camera, so I'll take a
            // low-res snapshot.
            else
            {
                // Same steps as above, but into the 640x640 targets.
                currentCamera.targetCamera.targetTexture = currentCamera.remoteRenderTexture;
                currentCamera.targetCamera.Render();
                RenderTexture.active = currentCamera.remoteRenderTexture;
                currentCamera.remotePicture.ReadPixels(new Rect(0, 0, REMOTE_PICTURE_WIDTH, REMOTE_PICTURE_HEIGHT), 0, 0);
                currentCamera.remotePicture.Apply(updateMipmaps: true);

                SetTexture(currentCamera.remotePicture, currentCamera.remotePictureRenderer);
                onTakePicture?.Invoke(cameraIndex, false);
            }

            // Restoring both keeps later rendering and pixel reads from going to this camera's
            // texture.
            RenderTexture.active = null;
            currentCamera.targetCamera.targetTexture = null;
        }

        private void SetTexture(Texture2D texture, Renderer pictureRenderer)
        {
            // Overwrites the shared block with this renderer's current values, so properties set
            // earlier for another renderer don't carry over.
            pictureRenderer.GetPropertyBlock(materialPropertyBlock);
            // Overrides the main texture on this renderer only, without creating a material
            // instance.
            materialPropertyBlock.SetTexture("_MainTex", texture);
            pictureRenderer.SetPropertyBlock(materialPropertyBlock);
        }

        private void Reset(int cameraIndex)
        {
            // Runs in Start, at the end of every grab and when the reset RPC arrives.
            onCameraReset?.Invoke(cameraIndex);
        }

        public void Stop()
        {
            foreach (var camera in cameraDataArray)
            {
                camera.grabbable.RemoveAllDelegates();
                // PhotoCameraData invokes these with a null check, so RPCs that arrive after Stop
                // do nothing.
                camera.resetCameraUIRPC = null;
                camera.takePictureRPC = null;
                // Render textures and textures are engine objects whose memory the garbage
                // collector does not free, so they are destroyed explicitly.
                UnityEngine.Object.Destroy(camera.localRenderTexture);
                UnityEngine.Object.Destroy(camera.localPicture);
                UnityEngine.Object.Destroy(camera.remoteRenderTexture);
                UnityEngine.Object.Destroy(camera.remotePicture);
            }
        }

    }
}
