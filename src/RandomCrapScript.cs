/*
 * Picks a random sprite at Start, advancing with a 40% chance at each step: index 0 is 60% likely,
 * index 1 is 24%, and the last index takes the remainder.
 */
using UnityEngine;

public class RandomCrapScript : MonoBehaviour
{
    public Sprite[] Sprites;

	void Start () {
        int i = 0;
        while (Random.value < .4f && i < Sprites.Length-1)
            i++;
        GetComponent<SpriteRenderer>().sprite = Sprites[i];
	}
}
