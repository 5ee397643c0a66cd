/*
 * Removes this object when its Health reaches zero and spawns Drop at its position, giving a
 * Mobile drop an upward pop of 1.5.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
public class Destructible : MonoBehaviour
{
    public GameObject Drop;

    void Start()
    {
        GetComponent<Health>().OnStruck += (AttackData ad) =>
        {
            if (GetComponent<Health>().HPLeft == 0)
            {
                Kill();
            }
        };
    }

    void Kill()
    {
        Destroy(gameObject);
        // Destroy is deferred to the end of the frame, so transform is still readable below.
        if (Drop)
        {
            var obj = Instantiate(Drop);
            obj.transform.position = transform.position;
            var mobile = obj.GetComponent<Mobile>();
            if (mobile) mobile.VMomentum = 1.5f;
        }
    }
}
