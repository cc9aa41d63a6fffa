using UnityEngine;

namespace Meldator.PhotoCamera
{
    /// <summary>
    /// Interface to be implemented by client code to react to photo camera events.
    /// </summary>
    public interface IPhotoCameraListener
    {
        /// <summary>
        /// Event to get called before the picture is taken.
        /// </summary>
        void OnBeforeCaptureFrame(Transform cameraModelTransform);

        /// <summary>
        /// Check whether the camera is gripped, and whether the trigger is being pressed.
        /// 
        /// The returned float represents the degree of pull.
        /// If the returned float is 0, that means it is not being pressed.
        /// If the returned float is 1, that means it has been fully pulled.
        /// </summary>
        float OnCheckForButtonPress(int heldBy, bool isLeft);
    }
}
