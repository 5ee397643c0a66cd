/*
 * Redraws the bar whenever the Mana object raises its change event, and once at Start so the bar
 * is correct before any change.
 */
using UnityEngine;

public class ManaBar : MonoBehaviour
{
    public GUIBar Bar;

    void Start()
    {
        var mana = FindObjectOfType<Mana>();
        mana.OnChange += Refresh;
        Refresh(mana);
    }

    void Refresh(Mana m)
    {
        Bar.SetScale(m.Left, m.Max);
    }
}
