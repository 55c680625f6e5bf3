/*
 * Stores the best score in PlayerPrefs under one key, reading 0 until set.
 */
using UnityEngine;

public static class Items
{
    public static int bestScore
    {
        get { return PlayerPrefs.GetInt("bestScore", 0); }
        set { PlayerPrefs.SetInt("bestScore", value); }
    }
}
