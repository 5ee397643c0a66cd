/*
 * Shows the boss health display for one boss at a time and hides it once that boss is gone or
 * OnCamera with 2 reports it off screen.
 */
using UnityEngine;

public class BossHealth : MonoBehaviour
{
    BossEnemy boss;
    public HealthDisplay display;
    bool visible;

    void Start()
    {
        Hide();
    }

    void Update()
    {
        if(visible)
        {
            if(boss == null || !UsefulShit.OnCamera(boss.transform, 2))
            {
                Hide();
            }
        }
    }

    void Hide()
    {
        display.gameObject.SetActive(false);
        visible = false;
        boss = null;
    }

    void Show()
    {
        visible = true;
        display.gameObject.SetActive(true);
    }

    public void Show(BossEnemy boss)
    {
        // Repeat calls for the current boss do nothing, so the display's Target is reassigned only
        // when a different boss arrives.
        if(boss != this.boss)
        {
            this.boss = boss;
            display.Target = boss.GetComponent<Health>();
            Show();
        }
    }
}
