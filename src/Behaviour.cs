/*
 * Enumerates four states; Sitting is zero, so it is the default value.
 */
using UnityEngine;

public enum Behaviour
{
    Sitting, Standing, Walking, Running
}
