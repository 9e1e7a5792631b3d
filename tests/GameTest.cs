using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FMODUnity;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine and its own save folder, booted as the start does.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string m_saveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    /// <summary>
    /// The game's static fields as a new program starts with them; each test begins from them.
    /// </summary>
    private static readonly List<(FieldInfo field, object value)> s_statics = typeof(GameStateService).Assembly.GetTypes()
        .Where(t => !t.ContainsGenericParameters)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .Select(f => (f, f.GetValue(null))).ToList();

    protected GameTest()
    {
        NewProgram();
    }

    /// <summary>
    /// An empty engine and the game's statics as a new program starts with them.
    /// </summary>
    protected static void NewProgram()
    {
        PlayerLoopHost.ResetWorld();
        s_statics.ForEach(s => s.field.SetValue(null, s.value));
        RuntimeManager.ResetRecording();
        DemoManager.DemoMode = true;
    }

    protected void Boot()
    {
        Scenes.Boot(m_saveFolder);
    }

    /// <summary>
    /// Boots and runs until the Menu scene is active (intro video played, sign-in wait over).
    /// </summary>
    protected void BootToMenu()
    {
        Boot();
        Assert.True(PlayerLoopHost.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneConstants.SPECIAL_MENU, 60 * 60));
        PlayerLoopHost.RunFrame();
    }

    public void Dispose()
    {
        Exception[] errors = PlayerLoopHost.Exceptions.ToArray();
        PlayerLoopHost.ResetWorld();
        Assert.Empty(errors);
        if (Directory.Exists(m_saveFolder))
        {
            Directory.Delete(m_saveFolder, true);
        }
    }
}
