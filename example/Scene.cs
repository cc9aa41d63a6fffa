/*
 * Builds the cameras and players that the example and the tests drive, each with a PhotonView
 * whose owner actor and IsMine are set directly, as the room would set them. A camera keeps its
 * view, grabbable and button animator on its own GameObject, while its target camera and model
 * transform each get a separate GameObject. ShownTexture reads back what a picture renderer
 * displays.
 */
using Meldator.Core;
using Meldator.PhotoCamera;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Builds the scene's objects as the Unity scene and the Photon room would.
/// </summary>
public static class Scene
{
    public static PhotoCameraData BuildCamera(int ownerActorNr, bool isMine)
    {
        var camera = new GameObject().AddComponent<PhotoCameraData>();
        // The view has to sit on the camera's own GameObject, because RPC looks for the [PunRPC]
        // method only among that object's components.
        camera.photonView = AddView(camera.gameObject, ownerActorNr, isMine);
        camera.grabbable = camera.gameObject.AddComponent<GrabbableData>();
        camera.buttonAnimator = camera.gameObject.AddComponent<Animator>();
        camera.targetCamera = new GameObject().AddComponent<Camera>();
        camera.cameraModelTransform = new GameObject().transform;
        camera.cameraRootTransform = camera.transform;
        return camera;
    }

    public static LocalPlayer BuildLocalPlayer(int actorNr)
    {
        var localPlayer = new GameObject().AddComponent<LocalPlayer>();
        localPlayer.PhotonView = AddView(localPlayer.gameObject, actorNr, true);
        return localPlayer;
    }

    public static PlayerData BuildRemotePlayer(int actorNr)
    {
        var remotePlayer = new GameObject().AddComponent<PlayerData>();
        remotePlayer.photonView = AddView(remotePlayer.gameObject, actorNr, false);
        return remotePlayer;
    }

    // The texture that a picture renderer shows.
    public static Texture ShownTexture(Renderer renderer)
    {
        var block = new MaterialPropertyBlock();
        renderer.GetPropertyBlock(block);
        return block.GetTexture("_MainTex");
    }

    private static PhotonView AddView(GameObject gameObject, int actorNr, bool isMine)
    {
        var photonView = gameObject.AddComponent<PhotonView>();
        photonView.ControllerActorNr = actorNr;
        photonView.IsMine = isMine;
        return photonView;
    }
}
