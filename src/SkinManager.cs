/*
 * Keeps a static instance set in Awake, whose GetRandomColorSkin returns a random skinColors
 * entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinManager : MonoBehaviour
{
    public List<Color> skinColors;

    public static SkinManager instance;

    void Awake()
    {
        instance = this;
    }

    public Color GetRandomColorSkin()
    {
        return skinColors[Random.Range(0, skinColors.Count)];
    }
}
