/*
 * Tests the photo camera handler with the same setup as the example, using the test class itself
 * as listener, tracker and trigger-handler listener. Every callback appends a string to events,
 * and the assertions compare exact sequences. xUnit builds a new instance for each test, so
 * cameras and events start fresh. The constructor runs Start, sets the picture renderers, saves
 * the result in setupEvents and clears events, so each test sees only its own calls. Grab builds a
 * fresh local player of actor 1 or remote player of actor 2. Frame sets the pull that every holder
 * reads, then ticks once.
 */
using System.Collections.Generic;
using System.Linq;
using Meldator.Core;
using Meldator.PhotoCamera;
using Photon.Pun;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives two photo cameras as the game does and records what it is told.
/// Camera 0 is owned by this client (actor 1), camera 1 by another player (actor 2).
/// </summary>
public class PhotoCameraHandlerTests : IPhotoCameraListener, IPhotoCameraTracking, IPhotoCameraTriggerHandlerListener
{
    private readonly PhotoCameraData[] cameras = { Scene.BuildCamera(1, true), Scene.BuildCamera(2, false) };
    private readonly GrabbableHandler grabbableHandler = new GrabbableHandler();
    private readonly PhotoCameraHandler handler;
    private readonly List<string> events = new List<string>();
    private readonly string[] setupEvents;
    private float pull;

    public PhotoCameraHandlerTests()
    {
        handler = new PhotoCameraHandler(this, cameras, this, grabbableHandler);
        handler.onCameraSetup = i => events.Add($"setup {i}");
        handler.onCameraReset = i => events.Add($"reset {i}");
        handler.onCameraGrabBegin = (i, isLocal) => events.Add($"grab begin {i} {isLocal}");
        handler.onCameraGrabEnd = (i, isLocal) => events.Add($"grab end {i} {isLocal}");
        handler.onTakePicture = (i, isLocal) => events.Add($"picture {i} {isLocal}");
        PhotoCameraTriggerHandler.Setup(this);
        handler.Start();
        for (int i = 0; i < cameras.Length; i++)
        {
            handler.SetLocalPictureRenderer(i, new GameObject().AddComponent<Renderer>());
            handler.SetRemotePictureRenderer(i, new GameObject().AddComponent<Renderer>());
        }
        setupEvents = events.ToArray();
        events.Clear();
    }

    void IPhotoCameraListener.OnBeforeCaptureFrame(Transform cameraModelTransform) => events.Add("before capture");

    float IPhotoCameraListener.OnCheckForButtonPress(int heldBy, bool isLeft) => pull;

    void IPhotoCameraTracking.TrackTakePhoto() => events.Add("track");

    /// <summary>
    /// Upload results are not recorded, so each "track" entry comes from TrackTakePhoto.
    /// </summary>
    void IPhotoCameraTracking.TrackUploadPhoto(bool success)
    {
    }

    void IPhotoCameraTriggerHandlerListener.OnCameraTakePhoto(Transform cameraTransform) => events.Add("trigger listener");

    private void Grab(int cameraIndex, bool isLocal, bool isLeft)
    {
        if (isLocal)
        {
            grabbableHandler.GrabBegin(cameras[cameraIndex].grabbable, Scene.BuildLocalPlayer(1), isLeft);
        }
        else
        {
            grabbableHandler.RemoteGrabBegin(cameras[cameraIndex].grabbable, Scene.BuildRemotePlayer(2), isLeft);
        }
    }

    private void Frame(float value)
    {
        pull = value;
        handler.Tick();
    }

    [Fact]
    public void StartSetsUpEachCameraWithItsTexturesAndResetsIt()
    {
        Assert.Equal(new[] { "setup 0", "reset 0", "setup 1", "reset 1" }, setupEvents);
        var camera = cameras[1];
        var textures = new Texture[] { camera.localRenderTexture, camera.localPicture, camera.remoteRenderTexture, camera.remotePicture };
        // These are width and height pairs: 1080 square for the local render texture and picture,
        // 640 square for the remote ones. They are checked on camera 1, which this client does not
        // own, so both sizes are made there too.
        Assert.Equal(new[] { 1080, 1080, 1080, 1080, 640, 640, 640, 640 }, textures.SelectMany(t => new[] { t.width, t.height }));
    }

    // The local player grabs with the left hand, which mirrors the model;
    // a remote player with the right hand, which does not.
    [Theory]
    [InlineData(true, true, 1, -1f)]
    [InlineData(false, false, 2, 1f)]
    public void GrabIsReportedOnceWithItsHolderAndReleaseResets(bool isLocal, bool isLeft, int holder, float modelScaleX)
    {
        // In the first case, a local left-hand grab by actor 1 mirrors the model to x scale -1. In
        // the second, a remote right-hand grab by actor 2 leaves it at 1. Release must report the
        // end, then a reset, and must set heldBy back to -1.
        var camera = cameras[0];
        Grab(0, isLocal, isLeft);
        Assert.Equal(new[] { $"grab begin 0 {isLocal}" }, events);
        Assert.Equal((holder, isLeft, modelScaleX), (camera.heldBy, camera.isLeft, camera.cameraModelTransform.localScale.x));

        events.Clear();
        if (isLocal)
        {
            grabbableHandler.GrabEnd(camera.grabbable, Scene.BuildLocalPlayer(1));
        }
        else
        {
            grabbableHandler.RemoteGrabEnd(camera.grabbable);
        }
        Assert.Equal(new[] { $"grab end 0 {isLocal}", "reset 0" }, events);
        Assert.Equal(-1, camera.heldBy);
    }

    [Fact]
    public void FullPullOnTheOwnersClientTakesAHighResolutionPictureForAll()
    {
        Grab(0, true, false);
        events.Clear();
        Frame(1f);
        // On the owner's client the order is before-capture, the trigger listener, the picture,
        // and tracking last.
        Assert.Equal(new[] { "before capture", "trigger listener", "picture 0 True", "track" }, events);
        Assert.Same(cameras[0].localPicture, Scene.ShownTexture(cameras[0].localPictureRenderer));
    }

    [Fact]
    public void PictureFromAnotherOwnerIsLowResolutionOnTheRemoteRenderer()
    {
        // Camera 1 is owned by actor 2, so the picture carries isLocal false and nothing is
        // tracked. Its local renderer was never given a texture, so it reads back null.
        cameras[1].photonView.RPC(nameof(PhotoCameraData.MeldatorTakePictureRPC), RpcTarget.All);
        Assert.Equal(new[] { "before capture", "trigger listener", "picture 1 False" }, events);
        Assert.Same(cameras[1].remotePicture, Scene.ShownTexture(cameras[1].remotePictureRenderer));
        Assert.Null(Scene.ShownTexture(cameras[1].localPictureRenderer));
    }

    [Fact]
    public void ResetCameraUIRPCResetsTheCamera()
    {
        cameras[1].photonView.RPC(nameof(PhotoCameraData.MeldatorResetCameraUIRPC), RpcTarget.All);
        Assert.Equal(new[] { "reset 1" }, events);
    }

    [Fact]
    public void StopUnhooksTheCamerasAndDestroysTheirTextures()
    {
        // After Stop, neither a grab nor either RPC raises any callback. Each texture's implicit
        // bool is false because Stop destroyed it.
        handler.Stop();
        Grab(0, true, true);
        cameras[0].photonView.RPC(nameof(PhotoCameraData.MeldatorTakePictureRPC), RpcTarget.All);
        cameras[0].photonView.RPC(nameof(PhotoCameraData.MeldatorResetCameraUIRPC), RpcTarget.All);
        Assert.Empty(events);
        Assert.DoesNotContain(cameras, c => c.localRenderTexture || c.localPicture || c.remoteRenderTexture || c.remotePicture);
    }

    // One picture each time the trigger reaches takePhotoTriggerLimit, and
    // the button animation follows every pull.
    [Theory]
    [InlineData(new[] { 0.5f }, 0)]
    [InlineData(new[] { 1f, 0.8f, 1f }, 1)]
    [InlineData(new[] { 1f, 0f, 1f }, 2)]
    public void PicturesFollowTheTriggerOnTheOwnersClient(float[] pulls, int pictures)
    {
        // A pull of 0.5 never reaches the limit. The sequence 1, 0.8, 1 gives one picture, so
        // easing to 0.8 does not end the press. The sequence 1, 0, 1 gives two, since releasing to
        // 0 does. The button animation ends at the last pull.
        Grab(0, true, false);
        foreach (float value in pulls)
        {
            Frame(value);
        }
        Assert.Equal(pictures, events.Count(e => e == "picture 0 True"));
        Assert.Equal(pictures, events.Count(e => e == "track"));
        Assert.Equal(pulls[^1], cameras[0].buttonAnimator.GetFloat("ButtonPress"));
    }

    // The owner's camera while its UI is busy, a camera owned on another
    // client (only its button moves), and a camera that nobody holds.
    [Theory]
    [InlineData(0, true, true, 1f)]
    [InlineData(1, true, false, 1f)]
    [InlineData(0, false, false, 0f)]
    public void FullPullTakesNoPicture(int cameraIndex, bool isHeld, bool uiBusy, float buttonAnimation)
    {
        // Index 0 is grabbed locally and index 1 remotely, matching their owners. Events are
        // cleared after the grab so that only the frame's callbacks are checked, and those must be
        // none even where the button still moves to 1.
        if (isHeld)
        {
            Grab(cameraIndex, cameraIndex == 0, false);
        }
        cameras[cameraIndex].uiBusy = uiBusy;
        events.Clear();
        Frame(1f);
        Assert.Empty(events);
        Assert.Equal(buttonAnimation, cameras[cameraIndex].buttonAnimator.GetFloat("ButtonPress"));
    }
}
