/*
 * Each frame, scales the bar to the target's health and picks a portrait unless OverridePortait is
 * set: KO at zero, healthy at full, otherwise a HealthSprites entry chosen by percentage.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HealthDisplay : MonoBehaviour
{
    public Health Target;
    public Image Portrait;
    public Sprite HealthySprite;
    public Sprite KOSprite;
    public Sprite[] HealthSprites;
    public GUIBar HealthBar;

    public bool OverridePortait { get; set; }

    void Update()
    {
        HealthBar.SetScale(Target.HPLeft, Target.MaxHP);

        if (OverridePortait) return;

        if (Target.HPLeft == 0)
            Portrait.sprite = KOSprite;
        else if (Target.HPLeft == Target.MaxHP)
            Portrait.sprite = HealthySprite;
        else
            Portrait.sprite = HealthSprites[Mathf.RoundToInt(Target.HPPercent * (HealthSprites.Length - 1))];
    }
}
