/*
 * Plays side B against a GameServer whose URL is passed with --server. It checks what the game
 * posted, through server.Log, and what the game then showed, through dumps split on "time ".
 * Combine posts merges before the game starts, so a run can begin at a chosen level with envelopes
 * waiting. Touching makes merges happen without aiming. RequestServer._instance and sends to named
 * UI objects drive the envelope, popup and item paths directly. Each test disposes its server
 * through using, and a prefs file is used only where a second run must see the first.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Side B merges and red envelopes through the start, with the server stand-in.</summary>
    public class SideBEnvelopeTests
    {
        /// <summary>Seed 1 puts a 2 at (0.5, 4.5); this drag aims the prepare cube at it.</summary>
        const string LaunchAtTheTwo = "down 540 400\ndrag 609 400\nup 609 400\n";
        /// <summary>
        /// Path of the red envelope view that send commands address.
        /// </summary>
        const string Pack = "Canvas/UIViewFather/RedPackView";

        static GM Gm { get { return GameObject.FindGameObjectWithTag("InnerBox").GetComponent<GM>(); } }

        /// <summary>
        /// The six fixed options always come first, so callers pass only extras such as --prefs or
        /// --video.
        /// </summary>
        static string Start(GameServer server, string commands, params string[] options)
        {
            string[] all = new string[options.Length + 6];
            new[] { "--seed", "1", "--side", "B", "--server", server.Url }.CopyTo(all, 0);
            options.CopyTo(all, 6);
            return Harness.Run(commands, all);
        }

        /// <summary>Plays merges on the server as the game would post them, before the game starts.</summary>
        static void Combine(GameServer server, int count)
        {
            // The sign is the lowercase hex MD5 of the UTF-8 field string with the millisecond
            // timestamp appended last. The server must answer code 0, so a sign it rejects fails
            // the test.
            string time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
            string sign = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(
                "channel=standin&package_name=com.company.product&device_iddevice-1&timestamp" + time)));
            string body = "{\"device_id\":\"device-1\",\"channel\":\"standin\",\"package_name\":\"com.company.product\",\"timestamp\":\""
                + time + "\",\"sign\":\"" + sign + "\",\"count\":" + count + "}";
            using (HttpClient client = new HttpClient())
            {
                // Waits on .Result, so the merges are recorded before Start runs the game.
                string answer = client.PostAsync(server.Url + "hp/api/v1/combine", new StringContent(body)).Result.Content.ReadAsStringAsync().Result;
                Assert.StartsWith("{\"code\":0", answer);
            }
        }

        /// <summary>Puts two equal cubes on the board, touching, so they merge on the next frame.</summary>
        static void Touching(string number, float x, float z)
        {
            // The second cube of the pair is placed 0.89 further along z.
            foreach (float dz in new[] { 0f, 0.89f })
            {
                GameObject cube = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Cube_" + number) as GameObject);
                cube.transform.position = new Vector3(x, 1.12f, z + dz);
                Gm._cubesInBox.Add(cube);
            }
        }

        [Fact]
        public void MergePostsCombineAndTheCashPanelFliesWhileTheAnswerSetsBalanceAndScore()
        {
            using (GameServer server = new GameServer())
            {
                // Dumps are taken 1.6 s and 2.6 s after the launch. The cash panel is up at the
                // first and gone by the second, which shows the balance and score from the answer.
                string[] dumps = Start(server, "wait 3\n" + LaunchAtTheTwo + "wait 1.6\ndump\nwait 1\ndump").Split("time ");
                string log = server.Log;
                Assert.Contains("\"count\":1}", log);
                // A plain merge posts only combine with count 1, and no envelope request.
                Assert.DoesNotContain("redEnvelope/next", log);
                Assert.Contains("/Canvas/CashPanel/Text text \"+0.01\"", dumps[1]);
                Assert.DoesNotContain("/Canvas/CashPanel", dumps[2]);
                Assert.Contains("/Canvas/MoneyBg/CashBalance text \"0.01\"", dumps[2]);
                Assert.Contains("ScoreText text \"100/1000\"", dumps[2]);
                Assert.Contains("cube 4 at (0.50", dumps[2]);

                // Past ten merges the home page is fetched instead, and the count starts again.
                Gm.compoundNum = 10;
                Touching("2", -1.5f, 0f);
                Harness.Then("wait 2.5");
                Touching("2", 1.5f, 0f);
                Harness.Then("wait 2.5");
                // Only the log written after the first part is checked: there home_page must come
                // before a combine whose count is back to 1.
                string after = server.Log.Substring(log.Length);
                Assert.Matches("home_page[\\s\\S]*\"count\":1}", after);
            }
        }

        [Fact]
        public void ALevelUpBringsTheLevelEnvelopeAndTheBadge()
        {
            using (GameServer server = new GameServer())
            {
                // Nine merges before the start plus the one in play make ten. That is enough for
                // level 2 and one waiting envelope on the badge.
                Combine(server, 9);
                string output = Start(server, "wait 3\n" + LaunchAtTheTwo + "wait 3\ndump\nsend " + Pack + " CloseRedPackViewOnNormal");
                Assert.Contains("LevelText text \"Lv.2\"", output);
                Assert.DoesNotContain("showFullInterstitialAd", output); // below ADConfig's level 4
                Assert.Contains("/Canvas/passReward/cornerMark/Text text \"1\"", output);
                Assert.Contains("RedPackView/NormalReadPackBG/TopBox/TopText text \"过关红包\"", output);
                Assert.Contains("RedPackView/NormalReadPackBG/BottomBox/BottomText text \"看视频领取\"", output);
            }
        }

        [Fact]
        public void MageAndBombHitsPostTheirItemUse()
        {
            using (GameServer server = new GameServer())
            {
                // MainItemUse 1 selects the color ball before the launch at the 2, and MainItemUse
                // 2 selects the bomb, which is then aimed 69 pixels to the left.
                string output = Start(server, "wait 3\nsend InnerBox MainItemUse 1\n" + LaunchAtTheTwo
                    + "wait 3\nsend InnerBox MainItemUse 2\ndown 540 400\ndrag 471 400\nup 471 400\nwait 3\ndump");
                string log = server.Log;
                // Each use is posted with its own missionId, type 1 for the color ball and type 2
                // for the bomb.
                Assert.Contains("\"missionId\":\"consume_props_color_ball\",\"opsType\":2,\"type\":1}", log);
                Assert.Contains("\"missionId\":\"consume_props_bomb\",\"opsType\":2,\"type\":2}", log);
                Assert.Contains("ParticleSystem explosion(Clone) Play", output);
                Assert.Contains("/Canvas/LeftItem/Text text \"1\"", output);
                Assert.Contains("/Canvas/RightItem/Text text \"1\"", output);
            }
        }

        [Fact]
        public void EachNewNumberBringsAPopupClaimedPlainOrDoubledByVideo()
        {
            using (GameServer server = new GameServer())
            {
                Start(server, "wait 3");
                // The 16 pair merges into 32 and the 32 pair into 64; each is a new number with
                // its own popup, name——1 and name——2.
                Touching("16", -1f, 0f);
                Touching("32", 1f, 0f);
                // name——1 is claimed plainly and name——2 is doubled by video; HappyGetOver then
                // closes both.
                string[] dumps = Harness.Then("wait 1.5\ndump\nsend Canvas/NewNumberParent/name——1 onNormalGet\nwait 0.1\nsend Canvas/NewNumberParent/name——2 onDoubleGet\nwait 0.5\ndump\n"
                    + "send Canvas/NewNumberParent/name——1 HappyGetOver\nsend Canvas/NewNumberParent/name——2 HappyGetOver\nwait 0.1\ndump").Split("time ");
                Assert.Contains("name——1/OneView/OneNumBox/OneNumTxt text \"32\"", dumps[1]);
                Assert.Contains("name——1/OneView/OneRewardBox/OneRewardTxt text \"0.05\"", dumps[1]);
                Assert.Contains("name——2/OneView/OneNumBox/OneNumTxt text \"64\"", dumps[1]);
                Assert.Contains("/Canvas/NewNumberParent/name——1/XinXiLiu", dumps[1]);
                // The video line lands in part 1 because onDoubleGet runs after the first dump.
                Assert.Contains("Host: showRewardedVideo first_red_envelope_reward watched", dumps[1]);
                Assert.Contains("name——1/CongratulationView/AwardBox/CongratulationAwardTxt text \"0.05元\"", dumps[2]);
                Assert.Contains("name——2/CongratulationView/AwardBox/CongratulationAwardTxt text \"0.20元\"", dumps[2]);
                Assert.DoesNotContain("OneView", dumps[2]);
                Assert.Contains("/Canvas/MoneyBg/CashBalance text \"0.27\"", dumps[2]);
                Assert.DoesNotContain("name——", dumps[3]);
            }
        }

        [Fact]
        public void ThePassLevelEnvelopeOpensFromTheBadgeAndIsClaimedByVideo()
        {
            using (GameServer server = new GameServer())
            {
                // Ten merges before the start leave one pass-level envelope waiting, shown as 1 on
                // the badge.
                Combine(server, 10);
                string[] dumps = Start(server, "wait 3\ndump\nsend Canvas/passReward onBtnTouchPassReward\nwait 0.5\ndump\nsend " + Pack + " OpenRedPack\nwait 0.5\ndump\n"
                    + "send " + Pack + " CloseRedPackViewOnOpen\nsend Canvas/passReward onBtnTouchPassReward\nwait 0.1\ndump").Split("time ");
                Assert.Contains("/Canvas/passReward/cornerMark/Text text \"1\"", dumps[1]);
                Assert.Contains("TopText text \"过关红包\"", dumps[2]);
                // OpenRedPack plays the level video before the reward, so the watched line is
                // printed in part 2.
                Assert.Contains("Host: showRewardedVideo level_red_envelope_reward watched", dumps[2]);
                Assert.Contains("<b>0.30元</b>", dumps[3]);
                Assert.Contains("余额:0.40元</color></size>\n\n再赚29.60元即可提现", dumps[3]);
                // The slider value fits balance over the withdrawal line: 0.40 + 29.60 = 30, and
                // 0.40 / 30 ≈ 0.013.
                Assert.Contains("/Canvas/MoneyBg/CashSlider value 0.013", dumps[3]);
                Assert.DoesNotContain("cornerMark", dumps[3]);
                Assert.DoesNotContain("Host: showInterstitialAd", dumps[3]); // below ADConfig's count of 4
                Assert.DoesNotContain("RedPackView", dumps[4]);
                // With the envelope claimed, the badge opens no view and shows only a tip.
                Assert.Contains("MaingTip(Clone)/Text text \"没有待领取红包哦,快去冲关赢红包吧!\"", dumps[4]);
            }
        }

        [Fact]
        public void TheFloatingEnvelopeIsClaimedDirectlyTheFirstTimeAndByVideoLater()
        {
            // A fresh path with no file behind it, so the first run starts without prefs and the
            // second reads what the first saved.
            string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            const string Claim = "wait 3\ndump\nsend Canvas/passReward onBtnTouchSuspendReward\nwait 0.5\ndump\nsend " + Pack + " OpenRedPack\nwait 0.5\ndump";
            try
            {
                string[] first, later;
                // Each run gets its own server; only the prefs file carries over between them.
                using (GameServer server = new GameServer()) first = Start(server, Claim, "--prefs", prefs).Split("time ");
                using (GameServer server = new GameServer()) later = Start(server, Claim, "--prefs", prefs).Split("time ");
                Assert.Contains("/Canvas/SuspensionAward", first[1]);
                Assert.Contains("TopText text \"现金红包\"", first[2]);
                // The first claim needs no video and removes the floating envelope; the second run
                // asks for a video before the same 0.10.
                Assert.DoesNotContain("BottomText", first[2]);
                Assert.DoesNotContain("showRewardedVideo", first[2] + first[3]);
                Assert.Contains("<b>0.10元</b>", first[3]);
                Assert.DoesNotContain("/Canvas/SuspensionAward", first[3]);
                Assert.Contains("BottomText text \"看视频领取\"", later[2]);
                Assert.Contains("Host: showRewardedVideo suspense_red_envelope_reward watched", later[2]);
                Assert.Contains("<b>0.10元</b>", later[3]);
            }
            finally
            {
                File.Delete(prefs);
            }
        }

        [Fact]
        public void AFailedVideoClosesTheOpenEnvelopeOrPopup()
        {
            using (GameServer server = new GameServer())
            {
                Combine(server, 10);
                string output = Start(server, "wait 3\nsend Canvas/passReward onBtnTouchPassReward\nwait 0.5\nsend " + Pack + " OpenRedPack\nwait 0.5\ndump", "--video", "failed");
                Assert.Contains("Host: showRewardedVideo level_red_envelope_reward failed", output);
                // The view was open before the first dump, so only output from that dump on must
                // lack it. The badge still shows 1 because nothing was claimed.
                Assert.DoesNotContain("RedPackView", output.Substring(output.IndexOf("time ")));
                Assert.Contains("/Canvas/passReward/cornerMark/Text text \"1\"", output);
                Touching("16", 0f, 0f);
                // A failed double-by-video closes the popup as well.
                output = Harness.Then("wait 1.5\nsend Canvas/NewNumberParent/name——1 onDoubleGet\nwait 0.5\ndump");
                Assert.Contains("Host: showRewardedVideo first_red_envelope_reward failed", output);
                Assert.DoesNotContain("name——1", output);
            }
        }

        [Fact]
        public void EnvelopeRequestsCarryTheLevelTheirTouchTypeChooses()
        {
            using (GameServer server = new GameServer())
            {
                Combine(server, 25); // levels 1 and 2 passed: level 3, two envelopes waiting
                Start(server, "wait 3");
                RequestServer r = RequestServer._instance;
                // These calls map in order to the next patterns below. AutoLevelUp with no level
                // sends "2", and MainUILevelUp sends no level field. MainUISuspend sends "3"
                // whatever it is given, BottomUISuspend sends the 7 it was given, and NewNumberGet
                // sends an empty level plus firstNumber.
                r.Post_RedEnvelopeNext(TouchUIType.AutoLevelUp, MissionId.LEVELUP);
                r.Post_RedEnvelopeNext(TouchUIType.MainUILevelUp, MissionId.LEVELUP, 7);
                r.Post_RedEnvelopeNext(TouchUIType.MainUISuspend, MissionId.SUSPEND, 7);
                r.Post_RedEnvelopeNext(TouchUIType.BottomUISuspend, MissionId.SUSPEND, 7);
                r.Post_RedEnvelopeNext(TouchUIType.NewNumberGet, MissionId.NEWNUMBER, 7, 64);
                // With true the submitted level goes as the string "2". With false it goes as a
                // number: 1 for the given 2, and 3 for the given 3.
                r.Post_RedEnvelopeSubmit(TouchUIType.AutoLevelUp, "0.30", MissionId.LEVELUP, true, 2);
                r.Post_RedEnvelopeSubmit(TouchUIType.AutoLevelUp, "0.30", MissionId.LEVELUP, false, 2);
                r.Post_RedEnvelopeSubmit(TouchUIType.MainUISuspend, "0.10", MissionId.SUSPEND, false, 3);
                Harness.Then("wait 0.5");
                string log = server.Log;
                // Each pattern starts right after the sign field, so the next field must be the
                // one named. Matches searches the whole log, so request order is not checked.
                string next = "POST /hp/api/v1/redEnvelope/next [^\n]*\"sign\":\"\\w+\",", submit = "POST /hp/api/v1/redEnvelope/submit [^\n]*\"sign\":\"\\w+\",";
                Assert.Matches(next + "\"level\":\"2\",\"missionId\":\"level_", log);
                Assert.Matches(next + "\"missionId\":\"level_", log);
                Assert.Matches(next + "\"level\":\"3\",\"missionId\":\"suspense_", log);
                Assert.Matches(next + "\"level\":\"7\",\"missionId\":\"suspense_", log);
                Assert.Matches(next + "\"level\":\"\",\"firstNumber\":64,\"missionId\":\"first_", log);
                Assert.Matches(submit + "\"level\":\"2\",\"reward\":\"0.30\",\"missionId\":\"level_[^\n]*-> \\{\"code\":0", log);
                Assert.Matches(submit + "\"level\":1,\"reward\":\"0.30\",\"missionId\":\"level_[^\n]*-> \\{\"code\":0", log);
                Assert.Matches(submit + "\"level\":3,\"reward\":\"0.10\",\"missionId\":\"suspense_[^\n]*-> \\{\"code\":0", log);
            }
        }

        [Fact]
        public void NothingLeftToClaimOrAFailedAnswerMakesNoViewButATip()
        {
            using (GameServer server = new GameServer())
            {
                Start(server, "wait 3");
                Touching("16", 0f, 0f);
                Harness.Then("wait 1.5\nsend Canvas/NewNumberParent/name——1 onNormalGet\nwait 0.5\nsend Canvas/NewNumberParent/name——1 HappyGetOver\n"
                    + "send Canvas/passReward onBtnTouchSuspendReward\nwait 0.5\nsend " + Pack + " OpenRedPack\nwait 0.5\nsend " + Pack + " CloseRedPackViewOnOpen\nwait 0.5");
                // The popup and the floating envelope are already used up, so these calls and the
                // sends below each meet a refusal: a new-number reward of 0.00, no level envelope,
                // no floating envelope yet, and a combine count of 0.
                RequestServer._instance.Post_RedEnvelopeNext(TouchUIType.NewNumberGet, MissionId.NEWNUMBER, -1, 32);
                RequestServer._instance.Post_RedEnvelopeNext(TouchUIType.MainUILevelUp, MissionId.LEVELUP);
                string output = Harness.Then("send Canvas/passReward onBtnTouchSuspendReward\nsend RequestServer Post_Combine 0\nwait 0.1\ndump");
                Assert.Contains("\"reward\":\"0.00\"", server.Log);
                // Refusals show as text lines, never as a view or a popup.
                Assert.Contains("没奖励", output);
                Assert.DoesNotContain("name——", output);
                Assert.DoesNotContain("RedPackView", output);
                Assert.Contains("text \"no level envelope waiting\"", output);
                Assert.Contains("text \"no floating envelope now, next in", output);
                Assert.Contains("text \"count must be 1..1000\"", output);
            }
        }

        [Fact]
        public void ClosingAnUnopenedEnvelopeAsksForAFullScreenAdFromTheLevelADConfigSetsOncePerGap()
        {
            using (GameServer server = new GameServer())
            {
                Combine(server, 45); // levels 1 to 3 passed: level 4, the full-screen ads' level
                // Opening and closing the unopened level envelope twice in one run must ask for
                // exactly one full-screen ad; the second close falls inside the gap.
                string open = "send Canvas/passReward onBtnTouchPassReward\nwait 0.5\nsend " + Pack + " CloseRedPackViewOnNormal\nwait 0.5\n";
                string output = Start(server, "wait 3\n" + open + open);
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, "Host: showFullInterstitialAd"));
            }
        }
    }
}
