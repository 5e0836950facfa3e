/*
 * Serializable Inspector data: chunk number range, bonuses-per-chunk range and the bonus prefabs.
 */
using UnityEngine;

[System.Serializable]
public class Bonus_Settings
{
    public int MinChunkNumber;
    public int MaxChunkNumber;
    public int MinBonusesPerChunk;
    public int MaxBonusesPerChunk;
    public GameObject[] Bonuses;
}
