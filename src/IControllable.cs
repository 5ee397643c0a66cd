/*
 * Write-only contract for handing an InputToken to a controllable object.
 */
using UnityEngine;

public interface IControllable
{
    InputToken InputToken { set; }
}
