/*
 * Serializable Inspector set of track piece prefabs: single Start and Finish objects, and arrays
 * of variants for flat straights and curves. Uphill, downhill and tunnel sections each add their
 * own start, straight, left curve, right curve and end arrays.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Pieces_Config
{
    public GameObject Start;
    public GameObject Finish;

    public GameObject[] Normals;
    public GameObject[] Curve_L;
    public GameObject[] Curve_R;

    public GameObject[] Uphill_Start;
    public GameObject[] Uphill;
    public GameObject[] Uphill_Curve_L;
    public GameObject[] Uphill_Curve_R;
    public GameObject[] Uphill_End;

    public GameObject[] Downhill_Start;
    public GameObject[] Downhill;
    public GameObject[] Downhill_Curve_L;
    public GameObject[] Downhill_Curve_R;
    public GameObject[] Downhill_End;

    public GameObject[] Tunnel_Start;
    public GameObject[] Tunnel;
    public GameObject[] Tunnel_Curve_L;
    public GameObject[] Tunnel_Curve_R;
    public GameObject[] Tunnel_End;
}
