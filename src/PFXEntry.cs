/*
 * Serializable data row pairing a name with a prefab, duration and seed flag.
 */
using System;
using UnityEngine;

[Serializable]
public class PFXEntry
{
    public string name;
    public GameObject prefab;
    public float duration;
    public bool seedOnPlay;
}
