/*
 * Watches the player's health and, when it reaches zero, runs one death sequence. The sequence
 * shows the game-over object, fades to black, resets the level and camera constraints, hides the
 * message, fades back in and refills health. Playing stays true the whole time, so Update never
 * starts a second sequence.
 */
using UnityEngine;
using System.Collections;

public class DarkSouls : MonoBehaviour
{
    public Health Player;
    bool Playing;
    public GameObject GameOver;
    public string[] DeathMessages;
    public GameObject SpawnGroup;
    Vector3 spawnPoint;

    private void Start()
    {
        spawnPoint = Player.transform.position;
    }

    void Update()
    {
        if (Player.HPLeft == 0 & !Playing)
        {
            StartCoroutine(YOU_DIED());
        }
    }

    IEnumerator YOU_DIED()
    {
        Playing = true;

        yield return new WaitForSeconds(0.35f);

        GameOver.SetActive(true);

        yield return new WaitForSeconds(3f);

        var fade = FindObjectOfType<OverlayFader>();
        yield return fade.Fade(Color.black, 1f);
        FindObjectOfType<ResetManager>().Reset();
        FindObjectOfType<CameraFollow>().CalculateConstraints(null);

        yield return new WaitForSeconds(2.5f);

        GameOver.SetActive(false);
        yield return fade.Fade(Color.clear, 1f);

        yield return new WaitForSeconds(0.5f);
        // Health is refilled only after the fade-in, and Playing is cleared after that, so HP is
        // no longer zero when Update checks again.
        Player.Heal(Player.MaxHP);
        Playing = false;
    }
}
