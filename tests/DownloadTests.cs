/*
 * Drives the menu scene through a GameRun to check the week download button. A successful click
 * must copy the served week bundle byte for byte into the run's data folder. It must also mark the
 * week downloaded, remove its download section and show its thumbnails. A failed click must log
 * the failure and leave the button, the arrow and the empty progress bar as they were.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DownloadTests
{
    // The week comes from the content bucket, or from the test bucket when the secret room's
    // "use test bundles" is on.
    [Theory]
    [InlineData(false, "bucket")]
    [InlineData(true, "test-bucket")]
    public void DownloadButtonFetchesTheWeekAndFillsIt(bool useTestBundles, string bucket)
    {
        // The setup callback sets the test-bundle switch for this run, so the inline bucket
        // decides which served folder the saved bundle must match.
        using (var game = new GameRun("Scenes/Menu", d => CustomGlobals.Configuration.DEBUG_SetUseTestBundles(useTestBundles)))
        {
            game.Do("wait 3");
            // The Week is looked up before the click because a successful download removes
            // DownloadSection, and the button with it.
            Week week = GameObject.Find("DownloadButton").GetComponentInParent<Week>();
            Assert.Equal(9, week.index);
            game.Do("click DownloadButton", "wait 1");
            // Whole files are compared: the served copy under the bucket's android/weeks folder
            // against the file in the run's data folder. A partial download or one from the wrong
            // bucket fails here.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Host.Program.FindStreamingAssets(), "Server", bucket, "android/weeks/week9.assetbundle")), File.ReadAllBytes(Path.Combine(game.dataDir, "week9.assetbundle")));
            Assert.True(week.isDownloaded);
            Assert.Null(week.transform.Find("DownloadSection"));
            Assert.Equal(6, week.transform.Find("Thumbnails").childCount);
        }
    }

    [Theory]
    [InlineData("missing/")]              // the server has no such file
    [InlineData("http://127.0.0.1:9/")]  // no connection
    public void FailedDownloadKeepsTheButtonAndSaysSo(string address)
    {
        using (var game = new GameRun("Scenes/Menu"))
        {
            game.Do("wait 3");
            string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            // A relative address is appended to the current server URL, so it names a file the
            // server lacks. An absolute one replaces the URL outright. The variable is set after
            // the start-up wait and before the click.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", address.StartsWith("http") ? address : url + address);
            Week week = GameObject.Find("DownloadButton").GetComponentInParent<Week>();
            game.Do("click DownloadButton", "wait 1");
            Assert.True(game.Logged("Download failed: "));
            // The week must be neither finished nor still downloading, so a failure has to reset
            // it and not leave it mid-download.
            Assert.False(week.isDownloaded || week.IsDownloading());
            Assert.False(File.Exists(Path.Combine(game.dataDir, "week9.assetbundle")));
            // The arrow scale and the bar fill must be back at their idle values of one and zero.
            Assert.Equal(Vector3.one, week.downloadArrow.transform.localScale);
            Assert.Equal(0f, week.downloadProgressBar.GetComponent<Image>().fillAmount);
            Assert.NotNull(week.transform.Find("DownloadSection/DownloadButton"));
        }
    }
}
