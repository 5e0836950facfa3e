/*
 * Serializable holder for a skybox file name, placement transform, driver and current object.
 */
using UnityEngine;
using System;

[Serializable]
public class Skybox_Settings
{
    public string SkyboxFile;
    public Transform SkyboxPlace;
    public Skybox_Driver CurrentDriver;
    public GameObject currentObject;
}
