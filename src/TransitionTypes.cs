/*
 * Enumerates four transition styles, with none as the final option.
 */
using UnityEngine;

public enum TransitionTypes
{
    ZipRight,
    ZipLeft,
    Fade,
    none
}
