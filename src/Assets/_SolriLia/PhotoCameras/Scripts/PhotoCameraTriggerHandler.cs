/*
 * Static relay with one listener: Setup replaces it on each call, and OnCameraTakePhoto forwards
 * to it, so Setup must run before any picture is taken.
 */
using UnityEngine;

namespace Meldator.PhotoCamera
{
    /// <summary>
    /// Forwards photo camera events to a registered listener.
    /// </summary>
    public class PhotoCameraTriggerHandler
    {
        private static IPhotoCameraTriggerHandlerListener listener;

        public static void Setup(IPhotoCameraTriggerHandlerListener handler)
        {
            listener = handler;
        }

        internal static void OnCameraTakePhoto(Transform cameraTransform)
        {
            listener.OnCameraTakePhoto(cameraTransform);
        }
    }
}
