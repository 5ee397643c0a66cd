/*
 * Tracks damage as Loss against MaxHP, derives HPLeft and HPPercent from it, and raises events
 * around hits and heals. Hurt(AttackData) lets BeforeStruck listeners cancel a hit through ignore,
 * fills in the hit result, then clamps Loss, flashes the sprite, shows a floating number and
 * raises OnStruck. Hurt(int) skips the cancel step and the freeze. Heal lowers Loss no further
 * than zero and raises OnHeal.
 */
using UnityEngine;
using System.Collections;
using System;

public class Health : MonoBehaviour
{
    public float EasyMultiplier = .5f;
    public int MaxHP = 1000;
    public event Action<AttackData> BeforeStruck, OnStruck;

    public event Action<int> OnHeal;

    public float weight = 1;
    public int HPLeft => MaxHP - Loss;
    public int Loss;
    public float HPPercent => HPLeft / (float)MaxHP; 

    void Start()
    {
        // Scaled once at Start. For example, 1000 with the 0.5 multiplier becomes 500, and Loss is
        // then clamped against that value.
        if (Difficulty.Value == 1)
            MaxHP = Mathf.RoundToInt(MaxHP * EasyMultiplier);
    }

    public void Hurt(AttackData attackData)
    {
        BeforeStruck?.Invoke(attackData);
        if (attackData.ignore) 
            return;
        attackData.hit = true;
        attackData.StruckWeight = Mathf.Max(weight, attackData.StruckWeight);
        attackData.Struck = this;
        // Freezes only on the killing blow, meaning the target was still alive and the damage is
        // at least its remaining HP.
        if (Loss < MaxHP && attackData.Damage >= HPLeft)
            ScreenFreeze.Freeze(6);
        Loss += attackData.Damage;
        // Capping Loss at MaxHP keeps HPLeft at 0 or above, which is the value death checks
        // compare against.
        Loss = Loss > MaxHP ? MaxHP : Loss;
        StartCoroutine(Flash(attackData.blocked));
        FloatingNumbers.SpawnText(transform.position, -attackData.Damage);
        OnStruck?.Invoke(attackData);
    }

    public void Hurt(int damage)
    {
        Loss += damage;
        Loss = Loss > MaxHP ? MaxHP : Loss;
        StartCoroutine(Flash());
        FloatingNumbers.SpawnText(transform.position, -damage);
        OnStruck?.Invoke(new AttackData()
        {
            Damage = damage,
        });
    }

    public void Heal(int amount)
    {
        Loss -= amount;
        Loss = Loss < 0 ? 0 : Loss;
        FloatingNumbers.SpawnText(transform.position, amount);
        OnHeal?.Invoke(amount);
    }

    /// <summary>
    /// The quick variant, used for blocked hits, skips the second dim-and-brighten pulse; both end
    /// on gray.
    /// </summary>
    IEnumerator Flash(bool quick = false)
    {
        var sr = GetComponent<SpriteRenderer>();
        sr.color = new Color(.45f, .42f, .4f);
        yield return new WaitForSeconds(.01f);
        sr.color = new Color(.7f, .7f, .7f);
        yield return new WaitForSeconds(quick ? .05f : .1f);
        if (!quick)
        {
            sr.color = new Color(.4f, .4f, .4f);
            yield return new WaitForSeconds(.05f);
            sr.color = new Color(.6f, .6f, .6f);
            yield return new WaitForSeconds(.05f);
        }
        sr.color = Color.gray;
    }
}
