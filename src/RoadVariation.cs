/*
 * Inspector limits: Min and Max counts in 0–10 and a 0–1 Chance.
 */
using UnityEngine;
using System;

[Serializable]
public class RoadVariation
{
    [Range(0, 10)]
    public int Min;

    [Range(0, 1)]
    public float Chance = .3f;

    [Range(0, 10)]
    public int Max = 2;
}
