/*
 * Serializable save data. The map save holds the current level and a StarDictionary mapping int to
 * int.
 */
using System;
using System.IO.Compression;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public abstract class SaveGame {
}

[Serializable]
public class MapSaveGame : SaveGame {
    public int CurrentLevel;
    public Dictionary<int, int> StarDictionary;
}
