/*
 * Moves the shown money count toward the static Held total in steps, updating the text and playing
 * a blip at the listener position on each step.
 */
using UnityEngine;

using TMPro;
public class MoneyCounter : MonoBehaviour
{
    public static int Held;
    public TextMeshProUGUI Text;
    public AudioClip CountBlip;
    AudioListener Listener;

    int displayedMoneyCount;

    void Start()
    {
        Listener = FindObjectOfType<AudioListener>();
    }

    int frame;
    void FixedUpdate()
    {
        int dif = Held - displayedMoneyCount;
        dif = dif < 0 ? -dif : dif;
        // frame runs 0 to 4 and only 4 passes, so the counter steps once every fifth FixedUpdate.
        if (frame++ > 3)
        {
            if (displayedMoneyCount != Held)
            {
                // Steps by a third of the gap, or 1 when the gap is 3 or less; counting from 0 to
                // 30 shows 10, 16, 20, 23 and so on. Integer thirds are smaller than the gap, so a
                // step never overshoots.
                if (dif > 3)
                    dif /= 3;
                else
                    dif = 1;

                if (displayedMoneyCount < Held)
                    displayedMoneyCount += dif;
                else
                    displayedMoneyCount -= dif;

                // The blip that lands exactly on the total plays louder, at 0.5 rather than 0.35.
                AudioPool.PlaySound(Listener.transform.position, CountBlip, displayedMoneyCount == Held ? 0.5f : 0.35f, 1f);
                Text.text = "$ " + displayedMoneyCount.ToString();
            }
            frame = 0;
        }
    }
}
