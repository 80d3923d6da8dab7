using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the Start scene file holds: the main camera, the music manager, a canvas with the gold
/// label and StartScene, and the box prefabs that Context and the settings button load.
/// </summary>
public static class StartSceneHost
{
    public const string Boxes = "Valrerel/Prefabs/Boxs/";

    public static StartScene Build()
    {
        RegisterBoxes();
        var camera = Make.Node("Main Camera", null, typeof(Camera)).Activate();
        camera.tag = "MainCamera";

        Music();
        var canvas = Make.Node("Canvas", null);
        var gold = Make.Child<Text>(canvas.transform, "GoldText");
        var start = canvas.AddComponent<StartScene>()
            .Set("_goldText", gold)
            .Set("mainTheme", Resources.Load<AudioClip>("Sounds/MainTheme"));
        canvas.Activate();
        return start;
    }

    /// <summary>
    /// The music manager with its music and sound sources.
    /// </summary>
    public static MusicManager Music()
    {
        var music = Make.Node("MusicManager", null, typeof(MusicManager));
        music.GetComponent<MusicManager>()
            .Set("musicSource", music.AddComponent<AudioSource>()).Set("soundSource", music.AddComponent<AudioSource>());
        music.Activate();
        return MusicManager.instance;
    }

    /// <summary>
    /// The box prefabs: the waiting overlay, the message box, the in-app box and the settings box,
    /// with the calls that their buttons and sliders are wired to.
    /// </summary>
    public static void RegisterBoxes()
    {
        EngineHost.RegisterPrefab(Boxes + "Waiting", Make.Node("Waiting", null, typeof(Waiting)));
        var inapp = Make.Node("InappBox", null, typeof(InappBox));
        EngineHost.AddPersistentListener(Make.Child<Button>(inapp.transform, "Close").onClick, inapp.GetComponent<InappBox>().OnClickCloseButton);
        EngineHost.RegisterPrefab(Boxes + "InappBox", inapp);

        var confirm = Make.Node("Confirm", null, typeof(Confirm));
        var close = Make.Child<Button>(confirm.transform, "Close");
        EngineHost.AddPersistentListener(close.onClick, confirm.GetComponent<Confirm>().OnClickCloseButton);
        confirm.GetComponent<Confirm>()
            .Set("messageText", Make.Child<Text>(confirm.transform, "Message"))
            .Set("yesButton", Make.LabelledButton(confirm.transform, "Yes", out var yes)).Set("yesText", yes)
            .Set("noButton", Make.LabelledButton(confirm.transform, "No", out var no)).Set("noText", no)
            .Set("closeButton", close.gameObject);
        EngineHost.RegisterPrefab(Boxes + "Confirm", confirm);

        var settings = Make.Node("MapSettingBox", null, typeof(MapSettingBox));
        var musicSlider = Make.Child<Slider>(settings.transform, "Music");
        var soundSlider = Make.Child<Slider>(settings.transform, "Sound");
        musicSlider.minValue = soundSlider.minValue = -80;
        musicSlider.maxValue = soundSlider.maxValue = 0;
        var box = settings.GetComponent<MapSettingBox>().Set("musicSlider", musicSlider).Set("soundSlider", soundSlider);
        EngineHost.AddPersistentListener(musicSlider.onValueChanged, box.OnMusicValueChange);
        EngineHost.AddPersistentListener(soundSlider.onValueChanged, box.OnSoundValueChange);
        EngineHost.RegisterPrefab(Boxes + "MapSettingBox", settings);
    }
}
