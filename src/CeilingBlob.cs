/*
 * Ceiling hazard that drops a Drop projectile every 60 physics steps, with the "Drip" animation
 * starting 15 steps earlier. OffSet is the phase counter, so the inspector value staggers several
 * blobs. A hit restarts the phase and hides the object half a second later. ResetManager calls
 * Reset to show it again, restore its starting phase and heal it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CeilingBlob : MonoBehaviour, ResetManager.IOnReset
{
    [Range(0, 60)]
    public int OffSet;
    int startOffset;
    public Projectile Drop;

    void Start()
    {
        GetComponent<Health>().OnStruck += OnHurt;
        ResetManager.Instance.Observers.Add(this);
        startOffset = OffSet;
    }

    void OnHurt(AttackData ad)
    {
        // Restarting the cycle keeps a drop from falling before it hides.
        OffSet = 0;
        Debug.Log(1);
        StartCoroutine(Kill());
    }

    IEnumerator Kill()
    {
        Debug.Log(2);
        yield return new WaitForSeconds(0.5f);
        Debug.Log(3);
        gameObject.SetActive(false);
    }

    void FixedUpdate()
    {
        OffSet++;

        if (OffSet == 45)
        {
            GetComponent<Animator>().SetTrigger("Drip");
        }

        // An inspector OffSet of 60 drips on the very first step.
        if (OffSet >= 60)
        {
            Drip();
            OffSet = 0;
        }
    }

    void Drip()
    {
        Instantiate(Drop, transform.position + new Vector3(0, -0.2f), Quaternion.identity);
    }

    public void Reset()
    {
        gameObject.SetActive(true);
        OffSet = startOffset;
        GetComponent<Health>().Heal(999);
    }
}
