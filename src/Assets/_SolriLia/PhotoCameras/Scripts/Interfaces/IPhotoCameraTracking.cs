namespace Meldator.PhotoCamera
{
    /// <summary>
    /// Interface to be implemented by the client code to get notified when
    /// analytics tracking should occur.
    /// </summary>
    public interface IPhotoCameraTracking
    {
        /// <summary>
        /// Called only on the client that owns the camera, once per trigger press.
        /// </summary>
        void TrackTakePhoto();
        void TrackUploadPhoto(bool success);
    }
}
