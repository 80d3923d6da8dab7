/*
 * Checks the start screen and its play button through the engine host. Opening it with gold set
 * must show that gold, play the main theme and create the shared Context objects with waiting
 * hidden; a repeated Init keeps them. Play must show waiting, then load MainMenu, hide waiting,
 * keep the music manager and drop the gold text.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartSetsUpContextPlaysTheThemeAndShowsGold()
    {
        GameUtils.Gold = 1234;
        OpenStart();

        Assert.Equal("1234", GameObject.Find("GoldText").GetComponent<Text>().text);
        var music = MusicManager.instance.GetComponent<AudioSource>();
        Assert.Equal("MainTheme", music.clip.name);
        Assert.True(music.isPlaying);
        Assert.NotNull(Context.Waiting);
        Assert.NotNull(Context.Confirm);
        Assert.NotNull(Context.InappBox);
        Assert.False(Context.Waiting.gameObject.activeSelf);

        // A second Init keeps the objects of the first.
        var waiting = Context.Waiting;
        Context.Init();
        Assert.Same(waiting, Context.Waiting);
    }

    [Fact]
    public void PlayShowsWaitingAndLoadsMainMenu()
    {
        OpenStart().OnClickPlayButton();
        Assert.True(Context.Waiting.gameObject.activeSelf);

        // Three engine steps must be enough for the scene change to finish.
        EngineHost.Step(3);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.False(Context.Waiting.gameObject.activeSelf);
        Assert.NotNull(MusicManager.instance);
        Assert.Null(GameObject.Find("GoldText"));
    }
}
