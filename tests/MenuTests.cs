/*
 * Tests the menu scene: the music and sound resources, the grid cache filled in the background,
 * and a corrupt cache file run in a separate host process. It also covers the sound toggle across
 * scene loads, the tips pop-up and the spotlights it raises, paying for a ranked game from stored
 * credits, and the sign-in paths of the leaderboards and ranked buttons.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : HostTest
{
    // Read under the lock that the creation thread saves under: a save while the file is open would empty it.
    private static GridCache ReadGridCache()
    {
        // The lock object is the private _gridCache field of GridCacheManager.Instance, read by
        // reflection.
        lock (typeof(GridCacheManager).GetField("_gridCache", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GridCacheManager.Instance))
        {
            try
            {
                using (var file = File.OpenRead(Path.Combine(Application.persistentDataPath, "gridCache.sg")))
                {
                    return (GridCache)new BinaryFormatter().Deserialize(file);
                }
            }
            catch (Exception)
            {
                // A missing, half-written or corrupt file reads as an empty cache, so the polling
                // below simply waits longer.
                return new GridCache();
            }
        }
    }

    [Fact]
    public void TheMenuLoadsTheSoundsAndANewGameTakesAGridFromTheCacheFilledInTheBackground()
    {
        Assert.Equal("music", Find("Menu").GetComponent<AudioSource>().clip.name);
        Assert.Equal("select0", ResourcesContainer.Instance.Select0.name);

        // Once the cache is full, nothing more is added to it.
        GridCache cache = ReadGridCache();
        // Polls once a second, for up to 120 s, until all four difficulty lists reach 10; the Easy
        // count must then be exactly 10, which shows the fill stops at that size.
        for (int i = 0; i < 120 && new[] { cache.EasyGrids, cache.MediumGrids, cache.HardGrids, cache.DevilGrids }.Any(g => g.Count < 10); i++)
        {
            System.Threading.Thread.Sleep(1000);
            cache = ReadGridCache();
        }
        Assert.Equal(10, cache.EasyGrids.Count);

        Play("click Easy");
        // Grids are compared by the text of their solutions: the Easy game must have been dealt
        // from the cache.
        Assert.Contains(CurrentGrid.GridSolution.ToString(), cache.EasyGrids.Select(g => g.GridSolution.ToString()));
    }

    [Fact]
    public void ACorruptGridCacheIsDroppedAndANewGameStarts()
    {
        // This test runs its own host process, since Host.Start has already run in this one with
        // the shared data folder; the new process gets a fresh folder holding a four-byte cache
        // file.
        string data = Path.Combine(Path.GetTempPath(), "sudoku-tests-" + Guid.NewGuid());
        Directory.CreateDirectory(data);
        File.WriteAllBytes(Path.Combine(data, "gridCache.sg"), new byte[] { 1, 2, 3, 4 });
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SudokuHost.exe") + "\"")
        {
            UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
        };
        start.EnvironmentVariables["SUDOKU_DATA"] = data;
        using (var host = Process.Start(start))
        {
            host.StandardInput.WriteLine("click Easy");
            host.StandardInput.WriteLine("show");
            // Closing standard input ends the host's read loop, so ReadToEnd returns once the
            // process exits.
            host.StandardInput.Close();
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            // Reaching the game scene shows that the corrupt cache did not stop a new game.
            Assert.Contains("scene: game", output);
        }
    }

    [Fact]
    public void TheSoundSettingIsKeptAndSilencesTheSounds()
    {
        Assert.Contains("sound: select0", Play("click Tips"));
        // Switching sound off pauses AudioListener, and no more sound lines are printed.
        Play("click Sound");
        Assert.True(AudioListener.pause);
        Assert.DoesNotContain("sound:", Play("click Tips"));

        // Reloading the menu keeps the toggle off and the listener paused, and one more click
        // turns sound back on.
        Host.LoadScene(Scenes.Menu);
        Assert.False(Find("Sound").GetComponent<Toggle>().isOn);
        Assert.True(AudioListener.pause);
        Play("click Sound");
        Assert.False(AudioListener.pause);
    }

    [Fact]
    public void TheTipsPopUpShowsEachTipWithItsImages()
    {
        Play("click Tips");
        // The pop-up is not there right after the click; half a second of frames brings it in, and
        // 1.6 s more show the first tip's first image.
        Assert.Null(Find("TipsPopUp"));
        Play("wait 0.5");
        Assert.Equal("Tips", TextOf("TipTitle"));
        Assert.Equal("1/5", TextOf("TipNumber"));
        Assert.Equal(LocalizationManager.Instance.GetResourceString("Tip1"), TextOf("TipDescription"));
        Play("wait 1.6");
        Assert.Equal("tip1_0", Find("ImageDescription").GetComponent<Image>().sprite.name);

        Play("click Next");
        Assert.Equal("2/5", TextOf("TipNumber"));
        // Previous from the second tip goes to the first, then wraps round to the fifth.
        Play("click Previous", "click Previous");
        Assert.Equal("5/5", TextOf("TipNumber"));
        Assert.Equal(LocalizationManager.Instance.GetResourceString("Tip5"), TextOf("TipDescription"));
    }

    [Fact]
    public void APopUpBringsTheSpotlightsToTheFrontUntilItCloses()
    {
        // Reads the sorting layer of each Spotlight(Clone) object: there are four, all on
        // Background while no pop-up is open.
        Func<string[]> layers = () => EngineLoop.SceneObjects.Where(o => o.name == "Spotlight(Clone)")
            .Select(o => o.GetComponent<SpriteRenderer>().sortingLayerName).ToArray();
        Assert.Equal(new[] { "Background", "Background", "Background", "Background" }, layers());

        Play("click Tips", "wait 0.5");
        Assert.All(layers(), layer => Assert.Equal("Default", layer));
        Play("click Close Tips");
        Assert.All(layers(), layer => Assert.Equal("Background", layer));
        Assert.Null(Find("TipsPopUp"));
    }

    [Fact]
    public void ARankedGameIsPaidFromTheStoredCreditsAndRefusedWhenTheyAreShort()
    {
        // 150 stored credits cover the ranked game without powers at 100.
        SetCredits(150);
        Play("click Ranked", "wait 1", "click NoPower Easy");
        Assert.True(Social.localUser.authenticated);
        Assert.Equal("100", TextOf("Price"));
        Assert.Equal("Ranked game without powers", TextOf("Title"));

        // Paying leaves 50 stored and the game's own credits at 0, too few for Verify.
        Play("click ButtonYes");
        Assert.Equal(50, StoredCredits);
        Assert.Equal(0, Credits);
        Assert.Equal(RankedMode.NoPower, ApplicationModel.RankedMode);
        Play("click Verify");
        Assert.False(Interactable("ButtonYes"));

        // With 50 stored, the next ranked game's ButtonYes is off: clicking it does nothing, the
        // menu stays loaded and the 50 credits are untouched.
        Play("click Abandon", "click Ranked", "wait 1", "click NoPower Easy");
        Assert.False(Interactable("ButtonYes"));
        Play("click ButtonYes");
        Assert.Equal(Scenes.Menu, EngineLoop.LoadedScene);
        Assert.Equal(50, StoredCredits);
    }

    [Fact]
    public void TheLeaderboardsButtonShowsTheBoardsOnceSignedIn()
    {
        // The stub sign-in succeeds, so the button signs in and prints the leaderboards.
        Assert.Contains("leaderboards:", Play("click Leaderboards"));
        Assert.True(Social.localUser.authenticated);
    }

    [Fact]
    public void AFailedSignInShowsTheRetryPanelAndRetrySignsIn()
    {
        // With sign-in failing, the ranked button shows the retry panel instead of the waiting
        // panel or the ranked pop-up; once sign-in works again, Retry opens the pop-up.
        LocalUser.SignInFails = true;
        Play("click Ranked", "wait 1");
        Assert.NotNull(Find("Panel GameService Retry"));
        Assert.Null(Find("Panel GameService Waiting"));
        Assert.Null(Find("RankedPopUp"));

        LocalUser.SignInFails = false;
        Play("click Retry", "wait 1");
        Assert.Null(Find("Panel GameService Retry"));
        Assert.NotNull(Find("RankedPopUp"));
    }
}
