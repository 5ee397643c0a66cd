/*
 * On first contact the secret plays a sound and fades its cover tilemap to clear over about a
 * second, then hides it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Tilemaps;

[RequireComponent(typeof(Collider2D))]
public class Secret : MonoBehaviour
{
    public AudioClip SoundEffect;
    public Tilemap SecretCover;

    // Start is called before the first frame update
    void Start()
    {
        // Layer and trigger mode are forced here, so scene settings for them are overridden.
        gameObject.layer = LayerMask.NameToLayer("Pickups");
        GetComponent<Collider2D>().isTrigger = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Disabling the collider makes the reveal happen only once.
        GetComponent<Collider2D>().enabled = false;
        AudioPool.PlaySound(collision.transform.position, SoundEffect, 1f, 1f);

        if (SecretCover)
        {
            StartCoroutine(Unveil());
        }
    }

    private IEnumerator Unveil()
    {
        // f advances by frame time, so the fade takes about one second at any frame rate.
        for (float f = 0; f < 1; f += Time.deltaTime)
        {
            SecretCover.color = Color.Lerp(Color.white, Color.clear, f);
            yield return null;
        }
        SecretCover.gameObject.SetActive(false);
    }
}
