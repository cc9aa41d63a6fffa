// The start: plays the game and the engine around two photo cameras.
// Run: dotnet run --project example [trigger pull of each frame ...]
using System;
using System.Globalization;
using System.Linq;
using Meldator.Core;
using Meldator.PhotoCamera;
using Photon.Pun;
using UnityEngine;

// Each argument is one frame's trigger pull, parsed with the invariant culture so "0.5" reads the
// same in any locale. A non-numeric argument makes float.Parse throw before anything is built.
float[] pulls = args.Length > 0
    ? args.Select(arg => float.Parse(arg, CultureInfo.InvariantCulture)).ToArray()
    : new[] { 0.5f, 0.9f, 0.9f, 0f, 1f };

// Camera 0 is owned by this client (actor 1), camera 1 by another player (actor 2).
var cameras = new[] { Scene.BuildCamera(1, true), Scene.BuildCamera(2, false) };
var game = new Game();
var grabbableHandler = new GrabbableHandler();
// game fills both the first and the third argument, as it implements all three camera interfaces.
var handler = new PhotoCameraHandler(game, cameras, game, grabbableHandler);

// The callbacks are set before Start, because the tests show Start raising a setup and then a
// reset for each camera.
handler.onCameraSetup = i => Console.WriteLine($"camera {i}: set up");
handler.onCameraReset = i => Console.WriteLine($"camera {i}: UI reset");
handler.onCameraGrabBegin = (i, isLocal) => Console.WriteLine(
    $"camera {i}: grabbed by actor {cameras[i].heldBy} ({(isLocal ? "local" : "remote")}), " +
    $"{(cameras[i].isLeft ? "left" : "right")} hand, model x scale {cameras[i].cameraModelTransform.localScale.x}");
handler.onCameraGrabEnd = (i, isLocal) => Console.WriteLine($"camera {i}: released ({(isLocal ? "local" : "remote")})");
handler.onTakePicture = (i, isLocal) =>
{
    // A picture taken on the owner's client goes to the local renderer and one from another owner
    // to the remote renderer, so the matching renderer is read back.
    var renderer = isLocal ? cameras[i].localPictureRenderer : cameras[i].remotePictureRenderer;
    var picture = Scene.ShownTexture(renderer);
    Console.WriteLine($"camera {i}: {picture.width}x{picture.height} picture shown on its {(isLocal ? "local" : "remote")} picture renderer");
};

PhotoCameraTriggerHandler.Setup(game);
handler.Start();
for (int i = 0; i < cameras.Length; i++)
{
    handler.SetLocalPictureRenderer(i, new GameObject().AddComponent<Renderer>());
    handler.SetRemotePictureRenderer(i, new GameObject().AddComponent<Renderer>());
}

var localPlayer = Scene.BuildLocalPlayer(1);
var remotePlayer = Scene.BuildRemotePlayer(2);
// Camera 0 is held locally in the left hand, which the tests show mirroring its model to x scale
// -1. Camera 1 is held remotely in the right hand and keeps scale 1.
grabbableHandler.GrabBegin(cameras[0].grabbable, localPlayer, true);
grabbableHandler.RemoteGrabBegin(cameras[1].grabbable, remotePlayer, false);

// Every holder reads the same pull, so both buttons follow it, but only camera 0, owned here, can
// take a picture.
void Frame(float pull)
{
    Console.WriteLine($"frame: trigger pull {pull}");
    game.pull = pull;
    handler.Tick();
    Console.WriteLine($"  button animation {cameras[0].buttonAnimator.GetFloat("ButtonPress")} / {cameras[1].buttonAnimator.GetFloat("ButtonPress")}");
}

foreach (float pull in pulls)
{
    Frame(pull);
}

Console.WriteLine("camera 0: UI busy");
cameras[0].uiBusy = true;
// Releasing to 0 first makes the next full pull a fresh press, so the lack of a picture comes from
// uiBusy alone; the button still shows 1.
Frame(0f);
Frame(1f);

Console.WriteLine("network: take-picture RPC from camera 1's owner, reset-UI RPC for camera 0");
// Camera 1 belongs to actor 2, so its picture goes to the remote renderer and no photo is tracked.
cameras[1].photonView.RPC(nameof(PhotoCameraData.MeldatorTakePictureRPC), RpcTarget.All);
cameras[0].photonView.RPC(nameof(PhotoCameraData.MeldatorResetCameraUIRPC), RpcTarget.All);

grabbableHandler.GrabEnd(cameras[0].grabbable, localPlayer);
grabbableHandler.RemoteGrabEnd(cameras[1].grabbable);
handler.Stop();
// Stop destroys the textures, so each one's implicit bool reads false and the line prints
// destroyed.
Console.WriteLine($"stopped: camera 0's local picture {(cameras[0].localPicture ? "kept" : "destroyed")}, " +
    $"camera 1's remote picture {(cameras[1].remotePicture ? "kept" : "destroyed")}");

/// <summary>
/// The game's side of the photo cameras: the trigger input, the listeners and analytics.
/// </summary>
class Game : IPhotoCameraListener, IPhotoCameraTracking, IPhotoCameraTriggerHandlerListener
{
    // Trigger pull of this frame, the same for every holder.
    public float pull;

    public void OnBeforeCaptureFrame(Transform cameraModelTransform) => Console.WriteLine("listener: before capture frame");

    public float OnCheckForButtonPress(int heldBy, bool isLeft) => pull;

    public void TrackTakePhoto() => Console.WriteLine("tracking: photo taken");

    public void TrackUploadPhoto(bool success) => Console.WriteLine($"tracking: photo uploaded {success}");

    public void OnCameraTakePhoto(Transform cameraTransform) => Console.WriteLine("trigger handler listener: camera takes a photo");
}
