// The main menu: its buttons (the hard one shown once the game is cleared), the transition manager, the overlay and a camera.
using UnityEngine;
using UnityEngine.UI;

public static class MainMenuScene
{
    public static void Build()
    {
        Kit.Add<Camera>("Main Camera");
        var menu = Kit.Add<MainMenu>("MainMenu");
        Kit.Add<Image>("StartButton", menu.transform);
        menu.HardButton = Kit.Add<Image>("HardButton", menu.transform).gameObject;
        Kit.Add<Image>("QuitButton", menu.transform);
        Kit.Add<SceneTransitionManager>("SceneTransitionManager");
        Kit.Add<OverlayFader>("OverlayFader");
    }
}
