/*
 * A spendable resource capped at Max, refilled by the same amount whenever Health heals, with
 * OnChange raised after each spend or recovery.
 */
using UnityEngine;

public class Mana : MonoBehaviour
{
    public int Max;
    public int Left{get;set;}

    public event System.Action<Mana> OnChange;

    void Awake()
    {
        Left = Max;
        GetComponent<Health>().OnHeal += (int heal)=>Recover(heal);
    }

    public bool Spend(int mana)
    {
        // A failed spend leaves Left unchanged and raises no event.
        if (Left < mana)
            return false;
        Left -= mana;
        OnChange?.Invoke(this);
        return true;
    }

    public void Recover(int mana)
    {
        Left += mana;
        Left = Left > Max ? Max : Left;
        OnChange?.Invoke(this);
    }
}
