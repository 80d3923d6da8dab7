using System.IO;
using System.IO.Compression;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Saves SaveGame objects as GZip-compressed files under persistentDataPath: the type's name on
/// the first line, then the object as JSON.
/// </summary>
public static class SaveGameSystem
{
    private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

    public static bool SaveGame(SaveGame saveGame, string name)
    {
        using (var writer = new StreamWriter(new GZipStream(File.Create(GetPath(name)), CompressionMode.Compress)))
        {
            writer.WriteLine(saveGame.GetType().FullName);
            writer.Write(JsonSerializer.Serialize(saveGame, saveGame.GetType(), Options));
        }
        return true;
    }

    /// <summary>
    /// Returns null when there is no file of that name.
    /// </summary>
    public static SaveGame LoadGame(string name)
    {
        var path = GetPath(name);
        if (!File.Exists(path))
        {
            return null;
        }

        using (var reader = new StreamReader(new GZipStream(File.OpenRead(path), CompressionMode.Decompress)))
        {
            var type = typeof(SaveGame).Assembly.GetType(reader.ReadLine());
            return JsonSerializer.Deserialize(reader.ReadToEnd(), type, Options) as SaveGame;
        }
    }

    private static string GetPath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name + ".sav");
    }
}
