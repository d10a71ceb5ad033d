/*
 * Covers the start of the game, from the splash scene to gameplay. It checks the splash's timing
 * and sound, the terms popup and its checkbox, the loading music and tips, the connection check
 * that starts ads, and a crash tester object. These tests begin from a fresh start without
 * EnterGame and step through the scenes by advancing time with wait.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>Splash, consent, loading, the connection check and the crash-report tester.</summary>
public class StartTests : GameTest
{
    [Fact]
    public void SplashShowsThePlayerAndWaitsThreeSecondsAndItsSound()
    {
        string splash = Run("wait 0.2", "show SplashScreenManager");
        Assert.NotEqual("", PlayerPrefsManager.getPlayerId());
        Assert.Contains("\"" + PlayerPrefsManager.getPlayerId() + "\"", splash);
        // Swaps the splash sound for a 4 s silent clip (4 × 44100 samples at 44100 Hz), so the
        // splash must wait for the sound. At 3.7 s it is still on the splash, and at 4.5 s it is
        // on loading.
        AudioSource sound = SceneKit.Get<AudioSource>(Object.FindObjectOfType<SplashScreenManager>(), "m_audioSource");
        sound.clip = AudioClip.Create("long", 4 * 44100, 1, 44100, false);
        sound.Play();
        Run("wait 3.5");
        Assert.Equal("00_Splash", Engine.ActiveScene);
        Run("wait 0.8");
        Assert.Equal("01_Loading", Engine.ActiveScene);
    }

    [Fact]
    public void TermsAreAskedOnceAndLinkTheirPages()
    {
        Run("wait 3.5");
        Assert.Contains("TOSPopup: active", Run("show InitialLoading"));
        // Continue stays disabled until the checkbox is ticked.
        Assert.Contains("not interactable", Run("press Btn_Continue"));
        string links = Run("press Btn_PrivacyPolicy", "press Btn_TermsOfUse");
        Assert.Contains("[open url] http://game-studio.example/privacy-policy/", links);
        Assert.Contains("[open url] http://game-studio.example/terms-and-conditions/", links);
        Run("press Btn_Checkbox");
        Assert.Contains("imgCheckbox: active, shown", Run("show InitialLoading"));
        Assert.Contains("pressed Btn_Continue", Run("press Btn_Continue"));
        Assert.Contains("TOSPopup: inactive", Run("show InitialLoading"));

        // After a restart the terms are not asked again and the tips bar shows.
        Restart();
        Run("wait 3.5");
        Assert.Contains("TOSPopup: inactive", Run("show InitialLoading"));
        Assert.Contains("tipsBar: active", Run("show InitialLoading"));
    }

    [Fact]
    public void LoadingPlaysItsClipThenLoopsMusicAndLoadsGameplayWithATip()
    {
        Run("wait 3.1", "press Btn_Checkbox", "press Btn_Continue", "wait 0.5");
        AudioSource music = MusicManager.Instance.GetComponent<AudioSource>();
        // The loading clip plays first and is then replaced by the looping music clip. Progress
        // reads 1–99%, and 0.5 s later gameplay is loaded.
        Assert.Equal("loadingClip", music.clip.name);
        Assert.True(music.isPlaying);
        Run("wait 0.6");
        Assert.Equal("musicClip", music.clip.name);
        Assert.True(music.loop && music.isPlaying);
        string loading = Run("show InitialLoadingManager");
        Assert.Matches("lblLoadingProgress: \"[1-9][0-9]?%\"", loading);
        Assert.Matches("lblTips: \"[A-Z].+\"", loading);
        Run("wait 0.5");
        Assert.Equal("02_Gameplay", Engine.ActiveScene);
    }

    [Fact]
    public void ConnectionTurnsTheCheckOnAndStartsAds()
    {
        Run("wait 2");
        // Without a connection the checker reports none and ads are not initialized. Within 6 s of
        // connecting, both turn on.
        Assert.False(InternetChecker.Instance.hasInternetConnection);
        Assert.False(Advertisement.isInitialized);

        Connect();
        Run("wait 6");
        Assert.True(InternetChecker.Instance.hasInternetConnection);
        Assert.True(Advertisement.isInitialized);
    }

    [Fact]
    public void CrashTesterThrowsOnItsFirstFrameAndEvery61st()
    {
        EnterGame();
        // Found through Engine.Objects because the tester starts inactive, and GameObject.Find
        // returns only active objects.
        GameObject tester = Engine.Objects.First(o => o.name == "CrashlyticsTester");
        tester.SetActive(true);
        string output = Run("wait 2.1");
        // In 2.1 s it throws exactly twice, on the first frame and on the 61st.
        Assert.Equal(2, output.Split('\n').Count(l => l.Contains("CrashlyticsTester.Update: System.Exception: test exception please ignore")));
    }
}
