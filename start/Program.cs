/*
 * Runs the game headless from the intro to the main menu. It picks the save folder, boots the
 * intro through Scenes and prints what startup loaded. It then steps frames until the Menu scene
 * has loaded or a quit is asked, reports the game state and shuts down. The SceneLoaded handler is
 * attached before Scenes.Boot, so no load is missed. The exit code is 0 only when the last scene
 * loaded was the Menu.
 */
using System;
using System.IO;
using Localization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does what the player does with the first scene (the intro), then runs frames
/// until the game quits or the Menu scene has started.
/// </summary>
public static class Program
{
    public const string DATA_PATH_VARIABLE = "GAME_DATA_PATH";
    /// <summary>
    /// 3600 frames in all; RunUntil stops there even if the Menu never loads, and Main then returns
    /// 1.
    /// </summary>
    private const int MAX_FRAMES = 60 * 60;

    public static int Main(string[] _args)
    {
        string dataPath = Environment.GetEnvironmentVariable(DATA_PATH_VARIABLE);
        // A --data argument beats the environment variable, and both beat the default below; a
        // trailing --data with nothing after it is ignored and keeps the variable's path.
        int option = Array.IndexOf(_args, "--data");
        if (option >= 0 && option + 1 < _args.Length)
        {
            dataPath = _args[option + 1];
        }
        if (string.IsNullOrEmpty(dataPath))
        {
            // Unset or empty in both places: .game-data in the user's home folder.
            dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
        }

        bool menuStarted = false;
        // Each load overwrites the flag, so a later load of another scene clears it again.
        PlayerLoopHost.SceneLoaded += _scene =>
        {
            Console.WriteLine($"scene loaded: {_scene}");
            menuStarted = _scene == SceneConstants.SPECIAL_MENU;
        };

        Scenes.Boot(dataPath);
        Console.WriteLine($"scene: {SceneManager.GetActiveScene().name}, intro video playing ({Scenes.INTRO_CLIP_LENGTH} s)");
        string saveFile = GameSave.SaveServiceGlobals.GetSaveFilePath(DemoManager.DemoMode);
        Console.WriteLine($"save file: {saveFile} ({(File.Exists(saveFile) ? "found" : "none yet")})");
        Console.WriteLine($"language: {LocalizationService.Instance.CurrentLang}");
        Console.WriteLine($"signed in: {GalaxyManager.Instance.IsSignedIn()}; waiting up to 10 s for sign-in once the video ends");

        // One more frame after the load, so the Menu scene's objects have started.
        PlayerLoopHost.RunUntil(() => PlayerLoopHost.QuitRequested || menuStarted, MAX_FRAMES);
        PlayerLoopHost.RunFrame();

        Console.WriteLine($"active scene: {SceneManager.GetActiveScene().name}");
        GameState state = GameStateService.Instance.GameState;
        Console.WriteLine(state == null ? "game state: none" : $"game state: version {state.version}, {GameStateService.Instance.GetUpgradesCount()} upgrades, runs played {GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_RUNSPLAYED)}");
        PlayerLoopHost.Shutdown();
        return menuStarted ? 0 : 1;
    }
}
