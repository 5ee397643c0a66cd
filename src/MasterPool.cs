/*
 * Declares a component with no members or behaviour.
 */
using UnityEngine;

public class MasterPool : MonoBehaviour
{
}
