/*
 * Enumerates three spawn timing options; Noon is zero, the default value.
 */
using UnityEngine;

public enum GoblinSpawnMode
{
    Noon, Midnight, AllDayLong
}
