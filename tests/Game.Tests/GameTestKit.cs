// Test kit: the learning server stand-in in-process, and the game started from its boot scene and
// played through the player's typed commands.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<ServerFixture> { }

public sealed class ServerFixture : IDisposable
{
    public readonly string Url;
    // The bodies of the PATCH requests the server received, in order.
    public readonly List<string> Patches = new List<string>();
    private readonly WebApplication app;

    public ServerFixture()
    {
        app = LearningServer.Program.Create(new[] { "--urls", "http://127.0.0.1:0" });
        app.Use(async (context, next) =>
        {
            if (context.Request.Method == "PATCH")
            {
                context.Request.EnableBuffering();
                Patches.Add(await new StreamReader(context.Request.Body, leaveOpen: true).ReadToEndAsync());
                context.Request.Body.Position = 0;
            }
            await next();
        });
        app.StartAsync().GetAwaiter().GetResult();
        Url = app.Urls.First();
    }

    public void Dispose()
    {
        app.StopAsync().GetAwaiter().GetResult();
    }
}

public static class GameTestKit
{
    // Starts the game as the player does, on a new data folder unless one is given; returns it.
    public static string Start(ServerFixture server, string data = null)
    {
        Headless.Reset();
        // Game statics as a new process has them, whatever the last test left.
        GameController.currentScreen = Screens.MainMenu;
        SkillManager.isMissionRobot = false;
        TheoryQuestion.isActive = false;
        Result.isShown = false;
        Assets.WebServices.Models.SkillTree.UpdatesCounter = 0;
        PlayerData.SkillTree = new Assets.WebServices.Models.SkillTree();
        data ??= Directory.CreateTempSubdirectory("game").FullName;
        Program.Connect(server.Url);
        Headless.Log = line => Console.WriteLine("log: " + line);
        BuildSettings.Register();
        Headless.Start(data);
        Headless.Wait(1);
        return data;
    }

    // Starts the engine on a scene of the test's own objects.
    public static void Scene(Action build)
    {
        Headless.Reset();
        Headless.AddScene("Test", build);
        Headless.Start(Directory.CreateTempSubdirectory("game").FullName);
    }

    // Runs player commands, one a line, and returns what they printed (log lines included).
    public static string Play(params string[] commands)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            foreach (string command in commands)
                Program.Run(command);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
