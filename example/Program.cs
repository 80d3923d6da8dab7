using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: plays the Start scene on the engine stand-in, presses Play and shows what the game
/// shows and which scene it loads.
/// </summary>
public static class Program
{
    public static void Main()
    {
        EngineHost.SceneBuilders["Start"] = () => StartSceneHost.Build();
        EngineHost.OpenScene("Start");
        EngineHost.Step(2);

        var music = MusicManager.instance.GetComponent<AudioSource>();
        Console.WriteLine($"Scene: {SceneManager.GetActiveScene().name}");
        Console.WriteLine($"Gold shown: {GameObject.Find("GoldText").GetComponent<Text>().text}");
        Console.WriteLine($"Music playing: {music.clip.name} ({(music.isPlaying ? "on" : "off")})");

        Console.WriteLine("Play pressed");
        UnityEngine.Object.FindObjectOfType<StartScene>().OnClickPlayButton();
        Console.WriteLine($"Waiting overlay shown: {Context.Waiting.gameObject.activeSelf}");

        EngineHost.Step(3);
        Console.WriteLine($"Scene loaded: {SceneManager.GetActiveScene().name}");
        Console.WriteLine($"Waiting overlay shown: {Context.Waiting.gameObject.activeSelf}");
    }
}
