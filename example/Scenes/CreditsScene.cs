// The credits: the runner with three reused texts and the supporters' names, a camera to carry the texts.
using TMPro;
using UnityEngine;

public static class CreditsScene
{
    public static void Build()
    {
        Kit.Add<Camera>("Main Camera");
        var credits = Kit.Add<CreditsRunner>("Credits");
        credits.Texts = new[] { Kit.Add<TextMeshPro>("Line A"), Kit.Add<TextMeshPro>("Line B"), Kit.Add<TextMeshPro>("Line C") };
        credits.Patreons = new TextAsset("Wren Hollis, Ada Marsh, Bram Okafor, Cleo Lind");
        credits.TextColor = Color.white;
        Kit.Add<SceneTransitionManager>("SceneTransitionManager");
        Kit.Add<OverlayFader>("OverlayFader");
    }
}
