/*
 * Drives side B of the game through Harness.Run against a local GameServer, or against a loopback
 * port that refuses connections, and checks the dumped scene text, host calls and server log. Run
 * puts the seed, side and server options in front of every start, so each test begins a fresh side
 * B run, while one GameServer instance keeps what earlier runs in the same block posted. Output is
 * split at each "\ntime " header, so dumps[k] holds the k-th dump followed by the log lines
 * written before the next dump, and dumps[0] holds only what came before the first dump. Some
 * checks then call game objects directly, advancing time with Player.Program.Execute between
 * calls.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Side B start, items, host callbacks, settings view, native screens and images, with the server stand-in.</summary>
    public class SideBItemTests
    {
        /// <summary>
        /// Scene path of the settings view; commands are sent to it, and dumps list it as "/" plus
        /// this path.
        /// </summary>
        const string SetView = "Canvas/UIViewFather/SetView";

        /// <summary>
        /// Looked up on every access, so it finds the GM of the run that is current at that moment
        /// rather than one kept from an earlier run.
        /// </summary>
        static GM Gm { get { return GameObject.FindGameObjectWithTag("InnerBox").GetComponent<GM>(); } }

        /// <summary>
        /// Starts a side B run with seed 1 against the given server URL, appends any extra options,
        /// and returns the run's text output.
        /// </summary>
        static string Run(string server, string commands, params string[] options)
        {
            // Six fixed slots hold the three option pairs; with options {"--prefs", p} the array
            // has 8 entries.
            string[] all = new string[options.Length + 6];
            new[] { "--seed", "1", "--side", "B", "--server", server }.CopyTo(all, 0);
            // Extra options go after the fixed ones, starting at index 6.
            options.CopyTo(all, 6);
            return Harness.Run(commands, all);
        }

        /// <summary>A loopback URL on a port that nothing listens on: every connection is refused.</summary>
        static string Refused()
        {
            // Port 0 lets the system pick a free loopback port; reading it back and then stopping
            // the listener leaves that port with nothing listening.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        /// <summary>
        /// Regex.Escape makes the text match literally, so dots and question marks in paths count
        /// as themselves.
        /// </summary>
        static int Count(string text, string what) { return Regex.Matches(text, Regex.Escape(what)).Count; }

        /// <summary>How many times the server has sent the blank PNG, once the expected lines had a moment to arrive.</summary>
        static int PngGets(GameServer server, int expected)
        {
            int n = 0;
            // Each pass re-reads server.Log and the loop ends as soon as the count reaches
            // expected or after 20 passes; the last count is returned and callers assert it equals
            // expected. The match is a prefix, so a request for "blank.png?v=2" is counted too.
            for (int i = 0; i < 20 && (n = Count(server.Log, "GET /hp/static/blank.png")) < expected; i++) { }
            return n;
        }

        [Fact]
        public void StartShowsTheDevicesStateFromTheHomePageAndTheEnvelopeList()
        {
            string output;
            // The server outlives both runs in this block, so the second start sees the score
            // posted during the first.
            using (GameServer server = new GameServer())
            {
                // A first short run whose only job is to give RequestServer._instance a live scene
                // for the post below.
                Run(server.Url, "wait 1");
                RequestServer._instance.Post_Combine(12); // 1200 points: level 1 passed, 200 into level 2, 0.12 cash
                // Advances the running game so the combine post reaches the server before the next
                // start.
                Player.Program.Execute("wait 1");
                // These sends go out as the run starts; the ADConfig assert below expects 40, 30
                // and 4, not the 1, 1 and 9 sent here, so those are the values that stand after
                // the three-second wait.
                output = Run(server.Url, "send ADConfig SetFullScreenGap 1\nsend ADConfig SetInterScreenGap 1\nsend ADConfig SetFullScreenLevel 9\nwait 3\ndump");
            }
            Assert.Contains("/Canvas/LevelBox/LevelText text \"Lv.2\"", output);
            // Level 2 needs 1500 points and 200 are in, so the bar fill is 200 / 1500 = 0.133,
            // dumped as 0.13.
            Assert.Contains("/Canvas/ScoreBox/ScoreText text \"200/1500\"", output);
            Assert.Contains("/Canvas/ScoreProg fill 0.13", output);
            Assert.Contains("/Canvas/MoneyBg/CashBalance text \"0.12\"", output);
            // A slider of 0.004 leaves (1 - 0.004) × 100 = 99.60% to go, the figure in the hint.
            Assert.Contains("/Canvas/MoneyBg/CashSlider value 0.004", output);
            Assert.Contains("/Canvas/MoneyBg/CashHint/CashHintText text \"差99.60%即可提现 看视频增加进度\"", output);
            Assert.Contains("/Canvas/LeftItem/Text text \"2\"", output);
            Assert.Contains("/Canvas/RightItem/Text text \"2\"", output);
            Assert.Contains("/Canvas/PlayerIcon sprite 64x64", output);
            Assert.Contains("/Canvas/passReward/cornerMark/Text text \"1\"", output);
            Assert.Contains("\n/Canvas/SuspensionAward\n", output);
            Assert.Equal(2, Gm.lv);
            Assert.Equal(new[] { 40f, 30f, 4f }, new[] { ADConfig._instance.GetFullScreenGap(), ADConfig._instance.GetInterScreenGap(), ADConfig._instance.GetFullScreenLevel() });
        }

        [Fact]
        public void ItemsSwapThePrepareCubeAndAreGotByVideoThreeTimesADay()
        {
            // One get of the right item (type 2): ask for it, then give the answer time to arrive.
            const string Get = "send InnerBox MainItemAdd 2\nwait 0.2\n";
            using (GameServer server = new GameServer())
            {
                // Sequence: use item 1, dump, use item 2, dump, one get, dump, then three more
                // gets each after an ItemHappyGetOver, dump. That is four gets against a limit of
                // three a day.
                string output = Run(server.Url, "wait 3\nsend InnerBox MainItemUse 1\ndump\nsend InnerBox MainItemUse 2\ndump\n" + Get + "dump\n"
                    + "send InnerBox ItemHappyGetOver\n" + Get + "send InnerBox ItemHappyGetOver\n" + Get + "send InnerBox ItemHappyGetOver\n" + Get + "dump");
                // Because each piece holds a dump plus the log lines after it, the first get's
                // video lines are looked for in dumps[2].
                string[] dumps = output.Split("\ntime ");
                // Using item 1 puts the mage in the prepare spot at the launch position (0, 1.12,
                // -4); using item 2 then replaces it there with the bomb.
                Assert.Contains("cube mage at (0.00, 1.12, -4.00)", dumps[1]);
                Assert.Contains("cube bomb at (0.00, 1.12, -4.00)", dumps[2]);
                Assert.DoesNotContain("cube mage", dumps[2]);
                Assert.Contains("Host: showRewardedVideo add_props_bomb watched", dumps[2]);
                Assert.Contains("/Canvas/GXHDITEM/CongratulationView/RithtImg", dumps[3]);
                Assert.DoesNotContain("LeftImg", dumps[3]);
                Assert.Contains("/Canvas/GXHDITEM/InfoAD", dumps[3]);
                Assert.Contains("HandleOnAdShown", dumps[2]);
                // 2 at the start plus the first granted get.
                Assert.Contains("/Canvas/RightItem/Text text \"3\"", dumps[3]);
                Assert.Contains("/Canvas/MoneyBg/CashSlider value 0.000", dumps[3]); // the top answer after the video: rate 0
                // Only three of the four gets reached a video; the fourth was turned down with the
                // tip checked below.
                Assert.Equal(3, Count(output, "Host: showRewardedVideo"));
                Assert.Contains("/Canvas/GTips/MaingTip(Clone)/Text text \"今日获得道具的机会已用完，继续加油\"", dumps[4]);
                // 2 + 3 granted gets, and the item view is closed after the last ItemHappyGetOver.
                Assert.Contains("/Canvas/RightItem/Text text \"5\"", dumps[4]);
                Assert.DoesNotContain("GXHDITEM", dumps[4]);

                // Using up the mage (as its hits post it) leaves the add button, and the mage can no longer be swapped in.
                RequestServer._instance.Post_OPS(2, 1, MissionId.LEFTITEMUSE);
                // Two posts of a left-item use take the mage count from its starting 2 down to 0.
                RequestServer._instance.Post_OPS(2, 1, MissionId.LEFTITEMUSE);
                // Lets the answers to both posts arrive before MainItemUse reads the count.
                Player.Program.Execute("wait 0.1");
                // Called directly: with no mage left the swap is refused, so the bomb stays in the
                // prepare spot.
                Gm.MainItemUse(1);
                Assert.Equal("bomb", Gm._prepareCube.tag);
                Assert.True(Gm.LeftItem.transform.Find("AddBtn").gameObject.activeSelf);
            }
        }

        [Fact]
        public void HostCallbacksMoveTheCashProgressAndAFailedVideoClosesTheItemView()
        {
            string output;
            using (GameServer server = new GameServer())
            {
                // Calls the host callbacks straight away: a watched-video answer for the color
                // ball, then a progress of 62.5 with 1.5 money, then progress 100 twice after
                // lowering the full-screen level. The "--video failed" option makes the later
                // rewarded video for MainItemAdd 1 fail.
                output = Run(server.Url, "wait 3\nsend JavaAndUnity showRewardedVideoBack add_props_color_ball\nwait 0.2\n"
                    + "send JavaAndUnity OnSetMainProgress {\"money\":1.5,\"progress\":62.5}\ndump\n"
                    + "send ADConfig SetFullScreenLevel 1\nsend JavaAndUnity OnSetMainProgress {\"money\":3,\"progress\":100}\nsend JavaAndUnity OnSetMainProgress {\"money\":3,\"progress\":100}\n"
                    + "send InnerBox MainItemAdd 1\nwait 0.2\ndump", "--video", "failed");
            }
            string[] dumps = output.Split("\ntime ");
            // The callback alone grants the left item: 2 becomes 3 and the congratulation view
            // shows the left image.
            Assert.Contains("/Canvas/GXHDITEM/CongratulationView/LeftImg", dumps[1]);
            Assert.Contains("/Canvas/LeftItem/Text text \"3\"", dumps[1]);
            Assert.Contains("/Canvas/MoneyBg/CashBalance text \"1.5\"", dumps[1]);
            // Progress 62.5 is a slider of 0.625 and leaves 100 - 62.5 = 37.50% for the hint.
            Assert.Contains("/Canvas/MoneyBg/CashSlider value 0.625", dumps[1]);
            Assert.Contains("CashHintText text \"差37.50%即可提现 看视频增加进度\"", dumps[1]);
            Assert.Equal(1, Count(dumps[1], "Host: showFullInterstitialAd")); // level 1 reached the lowered full-screen level; then the gap
            // Progress 100 fills the slider and switches the hint to the full message.
            Assert.Contains("CashHintText text \"进度已满100%,可进行提现\"", dumps[2]);
            Assert.Contains("/Canvas/MoneyBg/CashSlider value 1.000", dumps[2]);
            Assert.Contains("Host: showRewardedVideo add_props_color_ball failed", output);
            // The failed video closes the item view without a grant, so the left count stays at 3.
            Assert.DoesNotContain("GXHDITEM", dumps[2]);
            Assert.Contains("/Canvas/LeftItem/Text text \"3\"", dumps[2]);
            Assert.DoesNotContain("] Exception", output); // OnErrorBack with nothing else listening
        }

        [Fact]
        public void SettingsViewShowsAndTogglesVibrationAndSoundAndQuits()
        {
            // Runs against a refused port, so the settings view works without any server answer.
            // Sequence: open, toggle vibration and sound, open the feedback view, close it and the
            // settings, reopen, toggle sound back on, quit.
            string output = Run(Refused(), "wait 3\nsend Canvas/PlayerIcon onOpenSet\nwait 0.1\ndump\n"
                + "send " + SetView + " setVibrate\nsend " + SetView + " setMusic\nsend " + SetView + " onBtnGoFK\ndump\n"
                + "send " + SetView + " onBtnCloseFKView\nsend " + SetView + " onBtnCloseSetup\ndump\n"
                + "send Canvas/PlayerIcon onOpenSet\nsend " + SetView + " setMusic\nsend " + SetView + " onBtnQuitGame\ndump");
            string[] dumps = output.Split("\ntime ");
            // Both switches start on in this run.
            Assert.Contains("/" + SetView + "/ShankBox/ShankText text \"震动:开\"", dumps[1]);
            Assert.Contains("/" + SetView + "/VoiceBox/VoiceText text \"声音:开\"", dumps[1]);
            Assert.Contains("/" + SetView + "/UidBox/UidText text \"用户ID:user-1\"", dumps[1]);
            Assert.DoesNotContain("FKView", dumps[1]);
            Assert.Contains("ShankText text \"震动:关\"", dumps[2]);
            Assert.Contains("VoiceText text \"声音:关\"", dumps[2]);
            // Lands in dumps[1] because the sound toggle logs after the first dump: turning sound
            // off pauses the main camera's audio.
            Assert.Contains("AudioSource Main Camera[4] Pause", dumps[1]);
            Assert.Contains("/" + SetView + "/FKView", dumps[2]);
            // Closing the settings removes the view from the scene.
            Assert.DoesNotContain("SetView", dumps[3]);
            Assert.Equal(4, dumps.Length); // quit ended the run before the last dump
            // Turning sound back on plays the audio again at 3.10, just before the quit.
            Assert.EndsWith("AudioSource Main Camera[4] Play\n[3.10] Application.Quit", dumps[3].TrimEnd());
            // The defaults are the opposite of the expected values, so a key that was never saved
            // fails the check.
            Assert.Equal(0, PlayerPrefs.GetInt("vibrate", 1));
            Assert.Equal(1, PlayerPrefs.GetInt("music", 0));
            // The view can still be found after the quit, so its button sprites show the final
            // states: vibration off, sound on.
            mySetUp set = GameObject.Find(SetView).GetComponent<mySetUp>();
            Assert.Equal("shankClose", set.shankBtn.GetComponent<Image>().sprite.name);
            Assert.Equal("voiceOpen", set.voiceBtn.GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void NativeScreensReachTheHostAndThePortraitOnlyUntilAnAvatarLoaded()
        {
            string[] dumps;
            using (GameServer server = new GameServer())
            {
                // The first portrait click comes before any avatar can load; the second comes
                // after the wait, followed by one click on each native screen button.
                dumps = Run(server.Url, "send Canvas/PlayerIcon clickPortraitBtn\nwait 3\ndump\nsend Canvas/PlayerIcon clickPortraitBtn\n"
                    + "send Canvas/MoneyBg clickCashBtn\nsend Canvas/MoneyBg clickApplyBtn\nsend Canvas/TaskBtn clickGaoeTaskBtn\n"
                    + "send Canvas/SuspensionAward clickSuspensionAwardBtn\nsend Canvas/TestBtn clickTestLingqianBtn\nsend Canvas/TestBtn clickTestWatchVideoBtn\ndump").Split("\ntime ");
            }
            // dumps[0] is everything before the first dump, so the early click reached the host.
            Assert.Contains("Host: clickPortrait", dumps[0]);
            Assert.Contains("\n/Canvas/SuspensionAward\n", dumps[1]);
            foreach (string screen in new[] { "showCash", "showApply", "showGaoeTask", "showSuspensionAward", "showLingqian", "showWatchVideo" })
            {
                // Each button's screen call appears among the log lines after the first dump.
                Assert.Contains("Host: " + screen, dumps[1]);
            }
            // With the avatar loaded, the second portrait click stays inside the game.
            Assert.DoesNotContain("clickPortrait", dumps[1]);
            // The trailing newline matches only the node's own line, not its children; after its
            // click the suspension award node is gone.
            Assert.DoesNotContain("SuspensionAward\n", dumps[2]);
        }

        [Fact]
        public void AvatarDownloadsOncePerNewUrlAndTheSavedUrlIsReusedAtStart()
        {
            // A unique file per test run, so no other test's saved preferences are read; finally
            // removes it even when an assert fails.
            string prefs = Path.Combine(Path.GetTempPath(), "sideb-images-" + Guid.NewGuid() + ".json");
            try
            {
                using (GameServer server = new GameServer())
                {
                    string png = server.Url + "hp/static/blank.png";
                    // Saves preferences to the temp file, so the second start below reads them
                    // back.
                    Run(server.Url, "wait 1", "--prefs", prefs);
                    HeadPortraitBtnController head = GameObject.Find("Canvas/PlayerIcon").GetComponent<HeadPortraitBtnController>();
                    Image byWww = GameObject.Find("Canvas/LeftItem").GetComponent<Image>();
                    Image byRequest = GameObject.Find("Canvas/RightItem").GetComponent<Image>();
                    Image missing = GameObject.Find("Canvas/ScoreProg").GetComponent<Image>();
                    // This URL counts as already loaded and brings no new download; the ?v=2 URL
                    // is new, so it is fetched and saved.
                    head.portraitImageUrl(png);
                    head.portraitImageUrl(png + "?v=2");
                    head.GetImageByWWW(byWww, png);
                    head.GetImageByUnityWebRequest(byRequest, png);
                    // A path the server does not serve, to exercise the failure branch.
                    head.GetImageByUnityWebRequest(missing, server.Url + "hp/static/none.png");
                    // Lets all four requests finish before the sprites are read.
                    Player.Program.Execute("wait 0.1");
                    Assert.Equal(64, byWww.sprite.texture.width);
                    Assert.Equal(64, byRequest.sprite.texture.height);
                    Assert.Null(missing.sprite); // 404: the request's HTTP error is logged
                    Assert.Equal(4, PngGets(server, 4)); // home page, new URL, WWW, web request

                    // Next start: the home page is refused, the saved URL still brings the avatar.
                    string output = Run(Refused(), "wait 1\nsend Canvas/PlayerIcon clickPortraitBtn\ndump", "--prefs", prefs);
                    // The saved ?v=2 URL loads the avatar even though the home page is refused, so
                    // the portrait click then stays inside the game.
                    Assert.Contains("/Canvas/PlayerIcon sprite 64x64", output);
                    Assert.DoesNotContain("Host: clickPortrait", output);
                    // One more GET, for the saved URL on the second start.
                    Assert.Equal(5, PngGets(server, 5));
                }
            }
            finally
            {
                File.Delete(prefs);
            }
        }

        // ---- requests, answers and the engine's HTTP ----

        [Fact]
        public void TheServerChecksSignAndGetsAndTheGameShowsItsErrorsAsTips()
        {
            using (GameServer server = new GameServer())
            {
                // Ask, wait for the check, then close the congratulation view so the next get can
                // start.
                const string Get = "send InnerBox MainItemAdd 2\nwait 0.2\nsend InnerBox ItemHappyGetOver\n";
                // The last two gets are checked before either is granted: the server refuses the second.
                string output = Run(server.Url, "wait 1\n" + Get + Get + "send InnerBox MainItemAdd 2\n" + Get + "dump");
                // The server's refusal text is shown as the tip.
                Assert.Contains("MaingTip(Clone)/Text text \"no more items of this kind today\"", output);
                // Still 2 + 3: the refused get added nothing.
                Assert.Contains("/Canvas/RightItem/Text text \"5\"", output);
                // Each log entry pairs a request body with its answer; this one is the granted
                // check for the bomb.
                Assert.Contains("\"type\":2,\"missionId\":\"add_props_bomb\"} -> {\"code\":0", server.Log);

                // A body with a wrong sign, through the game's own post and dispatch: the check's answer is a tip.
                string body = "{\"device_id\":\"device-1\",\"channel\":\"standin\",\"package_name\":\"com.company.product\",\"timestamp\":\"1\",\"sign\":\"0\",\"type\":2}";
                Player.Program.Execute("wait 2.1"); // the tips above are gone
                // HttpPost is private, so it is started by reflection as a coroutine on
                // RequestServer, and its answer goes through the game's own dispatch.
                StartPrivateCoroutine(RequestServer._instance, "HttpPost", "/hp/api/v1/prop/check", body);
                Player.Program.Execute("wait 0.1");
                // Finding the tip by path works only because the earlier tips are gone, so this
                // text is the answer to the bad sign.
                Assert.Equal("bad sign", GameObject.Find("Canvas/GTips/MaingTip(Clone)").GetComponentInChildren<Text>().text);
            }
        }

        static void StartPrivateCoroutine(MonoBehaviour script, string method, params object[] args)
        {
            // Looks up a non-public instance method by name; Invoke returns its enumerator, which
            // StartCoroutine runs on the given script.
            MethodInfo m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic);
            script.StartCoroutine((System.Collections.IEnumerator)m.Invoke(script, args));
        }

        [Fact]
        public void RefusedConnectionIsLoggedAndTheGameStaysPlayable()
        {
            // No server answers at all: the portrait click goes to the host, and a press, drag and
            // release at y 400 plays one move, with 1.5 seconds to settle.
            string output = Run(Refused(), "wait 3\nsend Canvas/PlayerIcon clickPortraitBtn\ndown 540 400\ndrag 600 400\nup 600 400\nwait 1.5\ndump");
            // The refused connection appears as the engine's connect error.
            Assert.Contains("Cannot connect to destination host", output);
            Assert.Contains("Host: clickPortrait", output); // no avatar without the home page
            Assert.Contains("总方块:5", output);
            Assert.Contains("at (0.00, 1.12, -4.00)", output); // the next prepare cube
            Assert.DoesNotContain("] Exception", output);
        }
    }
}
