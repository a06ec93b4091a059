/*
 * Drives ads through Harness and Player.Program runs and checks the printed log, the ShowInfoAd
 * and DorneZoDemoScript objects and the ADConfig singleton. The feed-ad test matches an ordered
 * list of log lines. The failure test pairs each logged failure count with the placement of the
 * next create call, and reads each script's private errorCount by reflection. The ADConfig tests
 * let one 0.1 s wait pass before touching ADConfig._instance, then move time with waits and
 * Time.timeScale, and restart on the same prefs file to show that counts persist.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AdTests
    {
        /// <summary>
        /// Reads the private instance field errorCount; GetField returns null when the type has no
        /// such field, and the call then throws instead of returning a count.
        /// </summary>
        static int ErrorCount(MonoBehaviour script)
        {
            return (int)script.GetType().GetField("errorCount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(script);
        }

        [Fact]
        public void FeedAdLoadsShowsHidesAndReloads()
        {
            string output = Harness.Run("wait 0.1\nsend ShowInfoAd ShowMixViewAd\nsend DorneZoDemoScript ShowMixViewAd\nwait 0.1\n"
                + "send ShowInfoAd CloseMixViewAd\nsend DorneZoDemoScript CloseMixViewAd\nwait 0.1");
            // Each entry must occur at or after the previous one's match, so the repeated load
            // pair at the end can only match the reload after the close.
            string[] steps =
            {
                "TXADSetGdprConsent consent=true", "TXADSetLogEnable enable=true", "TXADSetSegment segment#",
                "TXADInit appId=", "TXADLoadMixViewAd ad#", "placement=YOUR_DORNEZO_PLACEMENT_ID: loaded",
                "HandleOnAdLoaded广告请求成功时调用", "HandleOnAdLoaded event received",
                "HandleOnAdShown  广告展示时调用", "HandleOnAdShown event received",
                "HandleOnAdClosed 广告关闭时调用", "HandleOnAdClosed event received",
                "HandleOnAdLoaded广告请求成功时调用", "HandleOnAdLoaded event received"
            };
            int at = 0;
            foreach (string step in steps)
            {
                // Searching from the last match position enforces the order; IndexOf returns -1
                // once a step is missing from the rest of the output.
                at = output.IndexOf(step, at);
                Assert.True(at >= 0, "missing in order: " + step);
            }
            Assert.True(ShowInfoAd._instance.InfoAdIsReady());
            // GameObject.Find sees only active objects, so the demo script's object must be gone
            // or inactive after its close.
            Assert.Null(GameObject.Find("DorneZoDemoScript"));
        }

        [Fact]
        public void FailedLoadsTakeTheFallbackAndEveryEleventhThePrimaryPlacement()
        {
            // 30 frames: loads queued in the first, then one failure per script delivered each frame.
            string output = Harness.Run("wait 0.5", "--ad-fill", "no");
            // The lazy [\s\S]*? pairs each number logged after 失败次数 with the nearest
            // TXADCreateMixViewAd placement that follows it.
            var pairs = Regex.Matches(output, @"失败次数(\d+)[\s\S]*?TXADCreateMixViewAd placement=(\S+)")
                .Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray();
            // Counts run 1..11 and restart: i = 10 gives n = 11 and the primary placement, while i
            // = 11 gives n = 1 and the fallback again. Each count appears twice, once per script,
            // and i = 28 ends at n = 7.
            var expected = Enumerable.Range(0, 29).Select(i => i % 11 + 1)
                .SelectMany(n => Enumerable.Repeat(n + (n == 11 ? " YOUR_DORNEZO_PLACEMENT_ID" : " YOUR_DORNEZO_FALLBACK_PLACEMENT_ID"), 2));
            Assert.Equal(expected, pairs);
            Assert.Contains("with error: AdError(code: 2, message: No fill)", output);
            // Twenty-nine failures are 11 + 11 + 7, so both counters end at 7.
            Assert.Equal(7, ErrorCount(ShowInfoAd._instance));
            Assert.Equal(7, ErrorCount(GameObject.Find("DorneZoDemoScript").GetComponent<DorneZoDemoScript>()));
            Assert.False(ShowInfoAd._instance.InfoAdIsReady());
        }

        [Fact]
        public void AdConfigGrantsASlotOnceUntilItsGapIsCounted()
        {
            Player.Program.Start("--seed", "1");
            Player.Program.Execute("wait 0.1");
            ADConfig config = ADConfig._instance;
            config.SetFullScreenGap("2");
            config.SetInterScreenGap("1");
            config.SetFullScreenLevel("2");
            Assert.Equal(2f, config.GetFullScreenGap());
            Assert.Equal(1f, config.GetInterScreenGap());

            // Level 1 is below the full-screen level: refused without starting the gap.
            Assert.False(config.quanPingIsShow("1"));
            config.SetFullScreenLevel("1");
            // The first grant at level 1 starts the two-second full-screen gap, so the next ask is
            // refused.
            Assert.True(config.quanPingIsShow("1"));
            Assert.False(config.quanPingIsShow("1"));
            Assert.True(config.chaPingIsShow(MissionId.NEWNUMBER));
            Assert.False(config.chaPingIsShow(MissionId.NEWNUMBER));
            Assert.False(config.chaPingIsShow("other"));

            // Gaps run on scaled time. After 0.9 s plus three paused seconds the one-second
            // interstitial gap is still short, 0.2 s more (1.1 s) grants it, and the full-screen
            // gap needs the last second to pass two.
            Player.Program.Execute("wait 0.9");
            Assert.False(config.chaPingIsShow(MissionId.NEWNUMBER));
            Time.timeScale = 0;
            Player.Program.Execute("wait 3");
            Assert.False(config.chaPingIsShow(MissionId.NEWNUMBER));
            Assert.False(config.quanPingIsShow("1"));
            Time.timeScale = 1;
            Player.Program.Execute("wait 0.2");
            Assert.True(config.chaPingIsShow(MissionId.NEWNUMBER));
            Assert.False(config.quanPingIsShow("1"));
            Player.Program.Execute("wait 1");
            Assert.True(config.quanPingIsShow("1"));
        }

        [Fact]
        public void AdConfigCountsAreSavedReadBackAndGateTheRedEnvelopeTypes()
        {
            string prefs = Path.GetTempFileName();
            // Deleting the temp file makes the first start run with no saved prefs.
            File.Delete(prefs);
            try
            {
                Player.Program.Start("--prefs", prefs);
                Player.Program.Execute("wait 0.1");
                for (int i = 0; i < 3; i++)
                {
                    ADConfig._instance.SetSuspendCount(true);
                    ADConfig._instance.SetLevelUpCount(true);
                }
                // The stored suspend count stays at 3 through this false call: after the restart
                // one more true call reads back 4.
                ADConfig._instance.SetSuspendCount(false);
                // After these calls the suspend interstitial and the suspend video are refused,
                // while the level-up video is already allowed.
                Assert.False(ADConfig._instance.chaPingIsShow(MissionId.SUSPEND));
                Assert.False(ADConfig._instance.videoIsShow(MissionId.SUSPEND));
                Assert.True(ADConfig._instance.videoIsShow(MissionId.LEVELUP));

                Player.Program.Start("--prefs", prefs);
                Player.Program.Execute("wait 0.1");
                ADConfig._instance.SetSuspendCount(true);
                Assert.Equal(4, PlayerPrefs.GetInt("GetSupendCount"));
                Assert.False(ADConfig._instance.chaPingIsShow(MissionId.LEVELUP));
                Assert.True(ADConfig._instance.chaPingIsShow(MissionId.SUSPEND));
                ADConfig._instance.SetLevelUpCount(true);
                Assert.Equal(4, PlayerPrefs.GetInt("GetLvRewardCount"));
                // Both kinds share one interstitial gap.
                Assert.False(ADConfig._instance.chaPingIsShow(MissionId.LEVELUP));
                // SuspendADNum is read on each call; set to 1, it lets the suspend video through.
                PlayerPrefs.SetInt("SuspendADNum", 1);
                Assert.True(ADConfig._instance.videoIsShow(MissionId.SUSPEND));
            }
            finally
            {
                // Runs even when an assertion fails, so no prefs file is left behind.
                File.Delete(prefs);
            }
        }
    }
}
