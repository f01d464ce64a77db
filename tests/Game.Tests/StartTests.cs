/*
 * Boots the game through GameTestKit against the shared ServerFixture and checks what the first
 * scenes leave behind. Each test calls Start first and reads the text dump that a "show" command
 * returns. The Boot test reloads the splash scene on top of a running game, and the Escape test
 * hands the string from its first Start to a second Start so the stored player can be read back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("game")]
public class StartTests
{
    private readonly ServerFixture server;

    public StartTests(ServerFixture server)
    {
        this.server = server;
    }

    [Fact]
    public void BootReachesTheMainMenuWithItsButtons()
    {
        GameTestKit.Start(server);

        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        string shown = GameTestKit.Play("show");
        // Every button listed here must appear under Canvas in the dump, or the test fails on the
        // first one missing.
        foreach (string button in new[] { "Courses", "PlayerCustomization", "Options", "Levels", "TestTheoryMap", "TestPracticeMap" })
            Assert.Contains("Canvas/" + button, shown);
        Assert.NotNull(GameObject.Find("GameController(Clone)"));
        // Each start draws other random numbers: a new install proposes another name.
        string proposed = GameObject.Find("Register(Clone)/Name").GetComponent<UnityEngine.UI.InputField>().text;
        GameTestKit.Start(server);
        Assert.NotEqual(proposed, GameObject.Find("Register(Clone)/Name").GetComponent<UnityEngine.UI.InputField>().text);
    }

    [Fact]
    public void TheSplashSceneLoadedAgainKeepsOneControllerAndOneKeptCanvas()
    {
        GameTestKit.Start(server);

        // Loading Boot again from the main menu must land back on MainMenu within a second of
        // frames. The three Single checks fail if the reload leaves a second copy of a kept
        // object.
        SceneManager.LoadScene("Boot");
        Headless.Wait(1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<GameController>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<FadeScript>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<SoundEffects>());
    }

    [Fact]
    public void EscapeOnTheMainMenuSavesAndQuitsAndTheNextStartReadsTheDataBack()
    {
        string data = GameTestKit.Start(server);
        GameTestKit.Play("type Register(Clone)/Name Ada", "click Submit", "wait 1"); // a new player registers first

        // Headless records the quit request instead of ending the run, so the next assertion can
        // read it.
        GameTestKit.Play("key Escape");

        Assert.True(Headless.QuitRequested);
        GameTestKit.Start(server, data);
        Assert.Equal("Ada", GameController.storage.student.Name);
    }
}
