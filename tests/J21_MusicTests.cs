/*
 * Exercises the FMOD audio managers against what RuntimeManager records: created instances and
 * their playback state, global parameters, bus mutes and the paths of started events. The tests
 * cover the single nested background-music instance across the menu and scene loads, the parameter
 * presets of MusicManagerNEW, how MusicManagerNEW and UIAudioManager handle a second copy, the UI
 * sound groups, and small components that mute the music bus or drive parameters.
 */
using System;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J21_MusicTests : GameTest
{
    private const string MUSIC_EVENT = "event:/Music/BackgroundMusicNested";
    private const string MUSIC_BUS = "bus:/Music";

    private static int PlayingMusicInstances()
    {
        // Counts created instances of the music event that are valid and in the PLAYING state; a
        // stopped or invalid instance is not counted, so a result of 1 means exactly one playing
        // track.
        return RuntimeManager.CreatedInstances.Count(_instance =>
        {
            _instance.getPlaybackState(out PLAYBACK_STATE state);
            return _instance.Path == MUSIC_EVENT && _instance.isValid() && state == PLAYBACK_STATE.PLAYING;
        });
    }

    private static bool IsMuted(string _bus)
    {
        RuntimeManager.GetBus(_bus).getMute(out bool muted);
        return muted;
    }

    [Fact]
    public void MenuStartsTheMusicOnceAndPlayKeepsThatInstance()
    {
        BootToMenu();
        Assert.Equal(1, PlayingMusicInstances());
        // MenuYesOrNo at 1 matches the mainMenu row of the preset table below.
        Assert.Equal(1f, RuntimeManager.GlobalParameters["MenuYesOrNo"]);

        // Pressing Play must reuse the running instance rather than start a second one.
        GameObject.Find("PlayButton").GetComponent<Button>().onClick.Invoke();

        Assert.Equal(1, PlayingMusicInstances());
    }

    [Fact]
    public void EachPresetSetsItsParametersAndUnmutesTheMusic()
    {
        Boot();
        PlayerLoopHost.RunFrame();
        // preset, MusicType, MenuYesOrNo, FinalSlidesMusic, PortalBossPresentYesOrNo, DiscoBossPresentYesNo, DuckwashBossPresentYesNo
        (string, float, float, float, float, float, float)[] presets =
        {
            (FMODMusicParams.mainMenu, 1, 1, 0, 0, 0, 0),
            (FMODMusicParams.hubWorld, 6, 0, 0, 0, 0, 0),
            (FMODMusicParams.labWorld, 0, 0, 0, 0, 0, 0),
            (FMODMusicParams.normalSlides, 9, 1, 0, 0, 0, 0),
            (FMODMusicParams.normalLevel, 0, 0, 0, 0, 0, 0),
            (FMODMusicParams.normalBoss, 0, 0, 0, 1, 0, 0),
            (FMODMusicParams.discoSlides, 3, 1, 0, 0, 0, 0),
            (FMODMusicParams.discoLevel, 2, 0, 0, 0, 0, 0),
            (FMODMusicParams.discoBoss, 2, 0, 0, 0, 1, 0),
            (FMODMusicParams.duckwashLevel, 7, 0, 0, 0, 0, 0),
            (FMODMusicParams.duckwashBoss, 7, 0, 3, 0, 0, 1),
            (FMODMusicParams.endingSlide, 9, 1, 3, 0, 0, 0),
            (FMODMusicParams.credits, 1, 0, 0, 0, 0, 0),
            (FMODMusicParams.survivalMode, 0, 0, 0, 0, 0, 0),
            ("anythingElse", 5, 1, 0, 0, 0, 0),
        };
        // The bus is muted before every preset, so each row also proves that applying a preset
        // unmutes it; the unknown name anythingElse checks the fallback values (MusicType 5,
        // MenuYesOrNo 1).
        foreach ((string preset, float musicType, float menu, float finalSlides, float portal, float disco, float duckwash) in presets)
        {
            RuntimeManager.GetBus("bus:/AffectedBySlowMo/Music").setMute(true);
            MusicManagerNEW.Instance.SetGlobalFMODMusicParameters(preset);

            float[] seen = new[] { "MusicType", "MenuYesOrNo", "FinalSlidesMusic", "PortalBossPresentYesOrNo", "DiscoBossPresentYesNo", "DuckwashBossPresentYesNo" }
                .Select(_name => RuntimeManager.GlobalParameters[_name]).ToArray();
            // Compared as arrays, so a failure message names the preset and lists every value
            // seen.
            Assert.True(new[] { musicType, menu, finalSlides, portal, disco, duckwash }.SequenceEqual(seen), preset + ": " + string.Join(",", seen));
            Assert.False(IsMuted("bus:/AffectedBySlowMo/Music"), preset);
        }
    }

    [Fact]
    public void ASecondManagerLeavesAndTheMusicKeepsOneInstance()
    {
        Boot();
        PlayerLoopHost.RunFrame();
        MusicManagerNEW first = MusicManagerNEW.Instance;
        UIAudioManager firstUI = UIAudioManager.Instance;

        // The hook adds a second MusicManagerNEW and UIAudioManager when the scene Again loads, as
        // a scene carrying its own copies would.
        PlayerLoopHost.RegisterSceneHook("Again", () =>
        {
            new GameObject("MusicManagerNEW").AddComponent<MusicManagerNEW>();
            new GameObject("UIAudioManager").AddComponent<UIAudioManager>();
        });
        UnityEngine.SceneManagement.SceneManager.LoadScene("Again");
        PlayerLoopHost.RunFrames(3);

        // The newcomers go away: one of each remains, both are the instances from boot, and the
        // first manager's music instance is still valid and the only one playing.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<MusicManagerNEW>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<UIAudioManager>());
        Assert.Same(first, MusicManagerNEW.Instance);
        Assert.Same(firstUI, UIAudioManager.Instance);
        Assert.True(first.newBackgroundMusicNestedInstance.isValid());
        Assert.Equal(1, PlayingMusicInstances());
    }

    [Fact]
    public void EveryUIOptionPlaysItsGroupEventOrNothing()
    {
        Boot();
        ButtonChoiceForSFXOption[] silent =
        {
            ButtonChoiceForSFXOption._Aligner_SlidersVolumeSlidersClick, ButtonChoiceForSFXOption._Canvas_MenuVolumeSlidersClick,
            ButtonChoiceForSFXOption._SettingsMenuScrollbarClick, ButtonChoiceForSFXOption._CanvasDemoEndingSceneClick,
        };
        // Each enum value is played once, with the recording cleared before it: the four silent
        // options start nothing, and every other option starts exactly one event.
        foreach (ButtonChoiceForSFXOption option in Enum.GetValues<ButtonChoiceForSFXOption>())
        {
            RuntimeManager.ResetRecording();
            UIAudioManager.Instance.PlayUIBtnSFX(option);
            Assert.Equal(silent.Contains(option) ? 0 : 1, RuntimeManager.StartedEvents.Count);
        }

        (ButtonChoiceForSFXOption, string)[] groups =
        {
            (ButtonChoiceForSFXOption._PauseMenuResumeButtonHover, "event:/Menu/HoverButtonOnPointerEnter"),
            (ButtonChoiceForSFXOption._SettingsMenuFullscreenClickON, "event:/Menu/ClickButton"),
            (ButtonChoiceForSFXOption._SettingsMenuFullscreenClickOFF, "event:/Menu/ClickButtonGoBack"),
            (ButtonChoiceForSFXOption._PickAnUpgradeUIRerollClick, "event:/Gameplay/Upgrades/RerollUpgrade"),
        };
        // One option from each group is checked by the last started path; the recording is not
        // reset here, and each call adds one event, so Last is the event this call started.
        foreach ((ButtonChoiceForSFXOption option, string path) in groups)
        {
            UIAudioManager.Instance.PlayUIBtnSFX(option);
            Assert.Equal(path, RuntimeManager.StartedEvents.Last());
        }
    }

    [Fact]
    public void SlidesMuteTheMusicBusUntilUnmuted()
    {
        GameObject slides = new GameObject("Slides");
        // Adding the component mutes the music bus at once, without a frame running.
        MuteBackgroundMusic mute = slides.AddComponent<MuteBackgroundMusic>();
        Assert.True(IsMuted(MUSIC_BUS));

        mute.unmuteFunction();
        Assert.False(IsMuted(MUSIC_BUS));

        mute.backgroundMusicBus.setMute(true);
        // A separate UnmuteBackgroundMusic unmutes the bus on its own after it has been muted
        // again.
        new GameObject("NextScene").AddComponent<UnmuteBackgroundMusic>();
        Assert.False(IsMuted(MUSIC_BUS));
    }

    [Fact]
    public void PocketDuckAndDuckCounterDriveTheirParameters()
    {
        GameObject go = new GameObject("PocketDuck");
        // Kept inactive so the private event reference and parameter name are set before the
        // components' Awake and OnEnable run on SetActive(true).
        go.SetActive(false);
        PocketDuckSFX sfx = go.AddComponent<PocketDuckSFX>();
        Scenes.Set(sfx, "invincibilityMusic", EventReference.Find("event:/Music/Invincibility"));
        DuckCounter counter = go.AddComponent<DuckCounter>();
        Scenes.Set(counter, "aGlobalParameter", "DuckCount");
        go.SetActive(true);

        sfx.Handle_OnPocketDuckActivation();
        // Two activations start the invincibility music only once, and InvincibilityONOFF stays 0
        // while the duck is active.
        sfx.Handle_OnPocketDuckActivation();
        Assert.Equal(0f, RuntimeManager.GlobalParameters["InvincibilityONOFF"]);
        Assert.Single(RuntimeManager.StartedEvents, "event:/Music/Invincibility");

        sfx.Handle_OnPocketDuckDeactivation();
        // Deactivation sets the parameter to 1 and stops the single created instance.
        Assert.Equal(1f, RuntimeManager.GlobalParameters["InvincibilityONOFF"]);
        RuntimeManager.CreatedInstances.Single().getPlaybackState(out PLAYBACK_STATE state);
        Assert.Equal(PLAYBACK_STATE.STOPPED, state);

        // Each addOneDuck raises the configured DuckCount parameter by one, so two calls give 2.
        counter.addOneDuck();
        counter.addOneDuck();
        Assert.Equal(2f, RuntimeManager.GlobalParameters["DuckCount"]);
    }
}
