/*
 * Serializable Inspector data pairing five prop prefab groups with one population fraction each;
 * the Range attributes hold those fractions between 0 and 1 in the Inspector, and each defaults to
 * one half.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Prop_Settings
{
    public GameObject[] OuterProps;
    public GameObject[] MiddleProps;
    public GameObject[] InnerProps;
    public GameObject[] TrackProps;
    public GameObject[] Obstacles;

    [Range(0, 1)]
    public float OuterPropsPopulation = .5f;
    [Range(0, 1)]
    public float MiddlePropsPopulation = .5f;
    [Range(0, 1)]
    public float InnerPropsPopulation = .5f;
    [Range(0, 1)]
    public float TrackPropsPopulation = .5f;
    [Range(0, 1)]
    public float ObstaclesPopulation = .5f;
}
