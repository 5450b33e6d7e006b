using UnityEngine;

// The scenes and prefabs a Unity build would hold, registered with the host.
public static class Scenes
{
    public static void Register()
    {
        Host.RegisterScene("Loading", LoadingScene.Create);
        Host.RegisterScene("Home", HomeScene.Create);
        Host.RegisterScene("Game", GameScene.Create);
        Popups.Register();
    }
}
