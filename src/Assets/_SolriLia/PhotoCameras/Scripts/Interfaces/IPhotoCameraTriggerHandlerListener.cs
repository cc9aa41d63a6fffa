/*
 * Receives the transform of a photo camera each time it takes a picture.
 */
using UnityEngine;

namespace Meldator.PhotoCamera
{
    public interface IPhotoCameraTriggerHandlerListener
    {
        void OnCameraTakePhoto(Transform cameraTransform);
    }
}
