using System;
using UnityEngine;

/// <summary>
/// An explosion or shock wave: it hits the cars it reaches, except its owner.
/// </summary>
public class Impact : MonoBehaviour
{
	internal Car_SC owner;
}
