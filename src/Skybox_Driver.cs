using UnityEngine;

/// <summary>
/// The script of a skybox prefab.
/// </summary>
public class Skybox_Driver : MonoBehaviour
{
}
