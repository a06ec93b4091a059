/*
 * Plays side A through Harness scripts of touches, waits, sends and dumps, and checks both the
 * printed output and the live scene. Dumps splits the output on the "time " marker that starts
 * each dump, so part k holds dump k and whatever the commands after it printed. Physics cases skip
 * play: Board empties GM._cubesInBox and places chosen prefabs at rest, a test may give one of
 * them a velocity, and Harness.Then runs more commands in the same scene. Seeds fix the starting
 * board, and prefs files show what the game saves.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Side A play through the start: launch, merge, bomb, mage, knock, special cubes, game over, settings.</summary>
    public class SideATests
    {
        const string Launch = "down 540 400\nup 540 400\n";

        /// <summary>
        /// Looked up on every use, so it follows the scene of the latest run.
        /// </summary>
        static GM Gm { get { return GameObject.FindGameObjectWithTag("InnerBox").GetComponent<GM>(); } }

        static string[] Dumps(string output) { return output.Split("time "); }

        /// <summary>
        /// Matches a prefix of the position text: "0.50" counts x = 0.50 but not x = -0.50, because
        /// there a minus follows the parenthesis.
        /// </summary>
        static int CubesAt(string dump, string at) { return Regex.Matches(dump, @"cube \w+ at \(" + Regex.Escape(at)).Count; }

        /// <summary>Takes the board's cubes away and puts the given ones on it at rest.</summary>
        static GameObject[] Board(params (string number, float x, float z)[] cubes)
        {
            // DestroyImmediate removes the old cubes at once, before the new ones are placed. The
            // list is cleared because its entries are now destroyed objects.
            foreach (GameObject c in Gm._cubesInBox) Object.DestroyImmediate(c);
            Gm._cubesInBox.Clear();
            GameObject[] made = new GameObject[cubes.Length];
            for (int i = 0; i < cubes.Length; i++)
            {
                made[i] = Object.Instantiate(Resources.Load("Prefabs/Cube_" + cubes[i].number) as GameObject);
                // 1.12 is the resting height that dumps print for cubes on the board.
                made[i].transform.position = new Vector3(cubes[i].x, 1.12f, cubes[i].z);
                Gm._cubesInBox.Add(made[i]);
            }
            return made;
        }

        /// <summary>
        /// Indexes the Main Camera's AudioSources in component order. The tests expect 3 to play on
        /// an explosion, 4 to stop at game over and 5 to play then.
        /// </summary>
        static AudioSource Sound(int index) { return (AudioSource)GameObject.Find("Main Camera").GetComponents(typeof(AudioSource))[index]; }

        [Fact]
        public void DragAimsClampedAndReleaseLaunchesWithTheNextCubeOneAndAHalfSecondsLater()
        {
            // A 50-pixel drag moves the prepare cube to x 0.36, and the 460-pixel drag stops at x
            // 1.45. At 0.1 s after release the cube is ahead of z -4 at that x; at 1.4 s the start
            // point is still empty, and at 1.6 s the next cube is there.
            string output = Harness.Run("wait 3\ndown 540 400\ndrag 590 400\ndump\ndrag 1000 400\ndump\nup 1000 400\nwait 0.1\ndump\nwait 1.3\ndump\nwait 0.2\ndump", "--seed", "1");
            string[] d = Dumps(output);
            Assert.Equal(1, CubesAt(d[1], "0.36, 1.12, -4.00"));
            Assert.Equal(1, CubesAt(d[2], "1.45, 1.12, -4.00"));
            Assert.Matches(@"cube 2 at \(1\.45, 1\.12, -2\.\d\d\)", d[3]);
            Assert.Equal(0, CubesAt(d[4], "0.00, 1.12, -4.00"));
            Assert.Equal(1, CubesAt(d[5], "0.00, 1.12, -4.00"));
        }

        [Fact]
        public void LaunchIntoAnEqualCubeMergesScoresLevelsUpAndSaves()
        {
            string prefs = Path.GetTempFileName();
            File.WriteAllText(prefs, "{}");
            Harness.Run("wait 3", "--seed", "1", "--prefs", prefs);
            // Score 2 sits one merge below the boundary: the merge brings it to 3, which the level
            // table puts at Lv.2 with 12 as the next level score.
            Gm._score = 2;
            string output = Harness.Then("down 540 400\ndrag 590 400\nup 590 400\nwait 1\ndump");
            Assert.Contains("AudioSource Main Camera[0] Play", output);
            Assert.Contains("ParticleSystem Confetti(Clone) Play", output);
            Assert.Contains("cube 4 at", output);
            Assert.Contains("ScoreText text \"3/12\"", output);
            Assert.Contains("LevelText text \"Lv.2\"", output);
            Assert.Contains("ScoreProg fill 0.25", output);
            // The file started as an empty JSON object, so these keys must have been written by
            // the merge.
            Assert.Contains("\"score\":3,\"lv\":2", File.ReadAllText(prefs));
            File.Delete(prefs);
        }

        [Fact]
        public void BombClearsTheCubesWithinReachWithExplosionAndSound()
        {
            // A tap at (720, 70) makes a bomb the prepare cube; after the 1.6 s wait, Launch fires
            // it straight ahead.
            string output = Harness.Run("wait 3\ndown 720 70\nup 720 70\nwait 1.6\n" + Launch + "wait 0.6\ndump", "--seed", "1");
            Assert.Contains("ParticleSystem explosion(Clone) Play", output);
            Assert.Contains("AudioSource Main Camera[3] Play", output);
            string after = Dumps(output)[1];
            Assert.DoesNotContain("cube bomb at (0", after);
            // Cubes at x ±0.50 must be gone, and the two at x ±1.50 are out of reach and must
            // remain.
            Assert.Equal(0, CubesAt(after, "-0.50") + CubesAt(after, "0.50"));
            Assert.Equal(2, CubesAt(after, "-1.50") + CubesAt(after, "1.50"));
            Assert.Contains("ScoreText text \"3/12\"", after);
        }

        [Fact]
        public void MageTurnsTheCubeItHitsIntoTheNextNumberAndAWallIntoATwo()
        {
            // A tap at (360, 70) makes the mage the prepare cube.
            string output = Harness.Run("wait 3\ndown 360 70\nup 360 70\nwait 1.6\n" + Launch + "wait 0.6\ndump", "--seed", "1");
            Assert.Contains("AudioSource Main Camera[0] Play", output);
            Assert.DoesNotContain("cube mage", Dumps(output)[1]);
            // The cube the mage hits becomes the only 4, and three 2s stay on the row at z 4.x.
            Assert.Single(Regex.Matches(output, "cube 4 at"));
            Assert.Equal(3, Regex.Matches(output, @"cube 2 at \(-?\d\.\d\d, \d\.\d\d, 4\.").Count);

            // Second case: with nothing in its path the mage reaches the far wall and is replaced
            // by a 2 at (0, y, 4.95).
            Board(("2", 1.5f, 4.5f));
            GameObject mage = Object.Instantiate(Resources.Load("Prefabs/Cube_Mage") as GameObject);
            mage.transform.position = new Vector3(0, 1.12f, 3f);
            Gm._cubesInBox.Add(mage);
            mage.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
            string wall = Harness.Then("wait 0.5\ndump");
            Assert.Matches(@"cube 2 at \(0\.00, \d\.\d\d, 4\.95\)", wall);
            Assert.DoesNotContain("cube mage at (0", wall);

            // A wall touched in the start area leaves the wildcard free to merge later.
            GameObject[] c = Board(("Mage", -1.9f, -5f), ("2", -1.5f, -2.5f));
            c[0].GetComponent<Rigidbody>().velocity = new Vector3(-2, 0, 8);
            Harness.Then("wait 1");
            // Unity's bool conversion is false for destroyed objects, so both the mage and the 2
            // must have merged away after the wall touch.
            Assert.False(c[0] || c[1]);
        }

        [Fact]
        public void DifferentCubesMeetingFastKnock()
        {
            // Seed 4 and a 440-pixel drag to the left aim at x -1.45. The hit plays AudioSource 1
            // and not merge sound 0, and the 4 stays in play at that x.
            string output = Harness.Run("wait 3\ndown 540 400\ndrag 100 400\nup 100 400\nwait 1\ndump", "--seed", "4");
            Assert.Contains("knock", output);
            Assert.Contains("AudioSource Main Camera[1] Play", output);
            Assert.DoesNotContain("AudioSource Main Camera[0] Play", output);
            Assert.Matches(@"cube 4 at \(-1\.45, 1\.12, 2\.\d\d\)", output);
        }

        [Fact]
        public void TappedSpecialCubeBecomesThePrepareCubeAndANewOneWaitsTwoSecondsAfterItsLaunch()
        {
            // The dumps 1.9 s and 2.1 s after the second launch bracket the moment a new bomb
            // appears in its slot at (1.20, 1.12, -6.20).
            string output = Harness.Run("wait 3\ndown 720 70\nup 720 70\nwait 0.1\ndump\n" + Launch + "wait 1.6\n" + Launch + "wait 1.9\ndump\nwait 0.2\ndump", "--seed", "1");
            string[] d = Dumps(output);
            Assert.Contains("cube bomb at (0.00, 1.12, -4.00)", d[1]);
            Assert.Equal(1, CubesAt(d[1], "0.00, 1.12, -4.00"));
            // Nothing containing 总方块 may be printed before the first dump at time 3.10.
            Assert.DoesNotContain("总方块", output.Substring(0, output.IndexOf("time 3.10")));
            Assert.DoesNotContain("cube bomb at (1.20, 1.12, -6.20)", d[2]);
            Assert.Contains("cube bomb at (1.20, 1.12, -6.20)", d[3]);
            Assert.Contains("cube mage at (-1.20, 1.12, -6.20)", d[3]);
        }

        [Fact]
        public void BoardFilledToTheLineEndsTheGameAndContinueRestarts()
        {
            string launches = "wait 3\n";
            // Thirty-two straight launches 1.6 s apart stack cubes back to the line.
            for (int i = 0; i < 32; i++) launches += Launch + "wait 1.6\n";
            string output = Harness.Run(launches + "dump", "--seed", "1");
            string over = Dumps(output)[1];
            Assert.Matches(@"^\d+\.\d\d timeScale 0", over);
            Assert.Contains("/Canvas/Menu/GradeLvNumText text \"您已完成冲关<size=55>4</size>关\"", over);
            Assert.Contains("/Canvas/Menu/ContinueBtn/Text text \"继续游戏\"", over);
            Assert.Contains("AudioSource Main Camera[4] Pause", output);
            Assert.Contains("AudioSource Main Camera[5] Play", output);

            // Continue must restart play: music on, timeScale 1, the menu gone, four 2s on the row
            // at z 4.50, one prepare cube and seven cube lines in all.
            string restarted = Harness.Then("send Canvas/Menu/ContinueBtn clickContinueBtn\nwait 2\ndump");
            Assert.Contains("AudioSource Main Camera[4] Play", restarted);
            Assert.Matches(@"^\d+\.\d\d timeScale 1", Dumps(restarted)[1]);
            Assert.DoesNotContain("/Canvas/Menu", restarted);
            Assert.Equal(4, Regex.Matches(restarted, @"cube 2 at \(-?\d\.\d\d, 1\.12, 4\.50\)").Count);
            Assert.Equal(1, CubesAt(restarted, "0.00, 1.12, -4.00"));
            Assert.Equal(7, Regex.Matches(restarted, "cube ").Count);
        }

        [Fact]
        public void SettingsPanelLabelsFollowPrefsAndToggleVibrationMusicAndFeedback()
        {
            string prefs = Path.GetTempFileName();
            File.WriteAllText(prefs, "{\"vibrate\":0,\"music\":1}");
            string output = Harness.Run("wait 3\ndump\nsend Canvas/SetPanel setVibrate\nsend Canvas/SetPanel setMusic\nsend Canvas/HaapyTool onBtnGoFK\ndump\nsend Canvas/SetPanel setMusic\nsend Canvas/HaapyTool onBtnCloseFKView\ndump", "--prefs", prefs);
            string[] d = Dumps(output);
            // Each part holds a dump and what the commands after it printed.
            Assert.Contains("VibrateBtn/Text text \"开启震动\"", d[1]);
            Assert.Contains("VoiceBtn/Text text \"关闭声音\"", d[1]);
            Assert.DoesNotContain("FKView", d[1]);
            // This Pause comes from the first setMusic, which prints into the same part as dump 1;
            // the Play in part 2 comes from the second setMusic.
            Assert.Contains("AudioSource Main Camera[4] Pause", d[1]);
            Assert.Contains("VibrateBtn/Text text \"关闭震动\"", d[2]);
            Assert.Contains("VoiceBtn/Text text \"开启声音\"", d[2]);
            Assert.Contains("/Canvas/HaapyTool/FKView", d[2]);
            Assert.Contains("AudioSource Main Camera[4] Play", d[2]);
            Assert.Contains("VoiceBtn/Text text \"关闭声音\"", d[3]);
            Assert.DoesNotContain("FKView", d[3]);
            // Vibration was toggled once and music twice, so the file ends with vibrate 1 and
            // music 1.
            Assert.Contains("\"vibrate\":1,\"music\":1", File.ReadAllText(prefs));
            File.Delete(prefs);
        }

        [Fact]
        public void LevelTableGivesTheLevelAndTheNextLevelScore()
        {
            Harness.Run("");
            // Scores 0 and 1 are level 1, 3 is level 2, 24 is level 4, 50 is level 5 and 28000 is
            // level 23. Next-level scores are 3 for level 1, 12 for level 2, 96 for level 5, 28000
            // for level 22, and 0 for the top level 23.
            Assert.Equal(new[] { 1, 1, 2, 4, 5, 23 }, new[] { 0, 1, 3, 24, 50, 28000 }.Select(Gm.getLevel));
            Assert.Equal(new[] { 3, 12, 96, 28000, 0 }, new[] { 1, 2, 5, 22, 23 }.Select(Gm.getNextLevelScore));
        }

        [Fact]
        public void LaunchSpeedRisesWithTheNumberAndSpecialCubesKeepTheBase()
        {
            Harness.Run("wait 3", "--seed", "1");
            // The expected speeds fit 20 + 6·(log2(n) − 1)/19. For 8 = 2^3 that is 20 + 12/19 ≈
            // 20.63, and for 524288 = 2^19 it is 20 + 108/19 ≈ 25.68; the bomb keeps 20.
            foreach ((string cube, float speed) in new[] { ("8", 20 + 6 * 2 / 19f), ("524288", 20 + 6 * 18 / 19f), ("Bomb", 20f) })
            {
                // Swaps the prepare cube for the chosen prefab at the start point. The 1.6 s wait
                // lets the next prepare cube arrive before the following swap.
                Object.Destroy(Gm._prepareCube);
                Gm._prepareCube = Object.Instantiate(Resources.Load("Prefabs/Cube_" + cube) as GameObject);
                Gm._prepareCube.transform.position = Gm._startPoint;
                Harness.Then(Launch);
                Assert.Equal(speed, Gm._prepareCube.GetComponent<Rigidbody>().velocity.z, 3);
                Harness.Then("wait 1.6");
            }
        }

        [Fact]
        public void BombClearsWithinOneAndAHalfOnACubeOrOnAWallPastTheStartArea()
        {
            Harness.Run("wait 3", "--seed", "1");
            // Distances from the bomb are 0.89 to the 4, 1.45 to the 8, 1.5 to the 32 and 1.55 to
            // the 16, so only the 16 lies beyond 1.5 and survives.
            GameObject[] c = Board(("Bomb", 0, 1.1f), ("4", 0, 1.99f), ("8", 1.45f, 1.1f), ("32", -1.5f, 1.1f), ("16", 0, -0.45f));
            Harness.Then("wait 0.02");
            Assert.Equal(new[] { false, false, false, false, true }, c.Select(o => (bool)o));
            Assert.Equal("4/12", GameObject.Find("ScoreText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(Sound(3).isPlaying);

            // On the far wall the blast from (0, 4.9) reaches the 2 at (1.2, 4.5), about 1.26
            // away. It does not reach the one at (-1.5, 3), about 2.42 away.
            c = Board(("Bomb", 0, 4.9f), ("2", 1.2f, 4.5f), ("2", -1.5f, 3f));
            c[0].GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 5);
            Harness.Then("wait 0.05");
            Assert.Equal(new[] { false, false, true }, c.Select(o => (bool)o));
            // Two bombs meeting leave each other free to detonate on a cube later.
            c = Board(("Bomb", 0, 1f), ("Bomb", 0, 2f), ("2", 1.5f, 2f));
            c[0].GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 5);
            // No exception may be printed when the two bombs collide.
            Assert.DoesNotContain("exception:", Harness.Then("wait 0.05"));
            c[1].GetComponent<Rigidbody>().velocity = new Vector3(5, 0, 0);
            Harness.Then("wait 0.3");
            Assert.False(c[2]);
            // A side wall inside the start area does not set the bomb off: the bomb and the 2
            // about 1.08 away both stay.
            c = Board(("Bomb", -1.9f, -5f), ("2", -1.5f, -4f));
            c[0].GetComponent<Rigidbody>().velocity = new Vector3(-5, 0, 0);
            Harness.Then("wait 0.02");
            Assert.True(c[0] && c[1]);
        }

        [Fact]
        public void MergingPast524288WrapsToTwo()
        {
            Harness.Run("wait 3", "--seed", "1");
            // Two pairs hit at once, 524288 with 524288 and the mage with a 524288. Both results
            // wrap, which leaves exactly two cubes tagged 2.
            GameObject[] c = Board(("524288", 0, 0), ("524288", 0, 1.5f), ("Mage", 1.5f, 0), ("524288", 1.5f, 1.5f));
            c[0].GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
            c[2].GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
            Harness.Then("wait 0.2");
            Assert.Equal(new[] { "2", "2" }, Gm._cubesInBox.Select(o => o.tag));
        }

        [Fact]
        public void GameIsOverOnlyForACubeAtRestWithItsNearFaceBehindTheLine()
        {
            Harness.Run("wait 3", "--seed", "1");
            // These boards bracket the line. A resting 2 at z -2.5 keeps play going, and so does
            // one at -2.7 moving forward at 5; one resting at -2.6 stops time.
            Board(("2", 0, -2.5f));
            Harness.Then("wait 0.5");
            Assert.Equal(1f, Time.timeScale);
            Board(("2", 0, -2.7f))[0].GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 5);
            Harness.Then("wait 0.02");
            Assert.Equal(1f, Time.timeScale);
            Board(("2", 0, -2.6f));
            Harness.Then("wait 0.02");
            Assert.Equal(0f, Time.timeScale);
            Assert.False(Sound(4).isPlaying);
            Assert.True(Sound(5).isPlaying);
            Assert.True(GameObject.Find("Canvas/Menu"));
        }

        [Fact]
        public void RestartMakesOnePrepareCubeAndReloadSavesScoreAndRecord()
        {
            string prefs = Path.GetTempFileName();
            File.WriteAllText(prefs, "{}");
            // Reset right after a launch: 0.1 s later there is no prepare cube, 1.5 s later there
            // is one, and a second reset still leaves exactly one.
            string output = Harness.Run("wait 3\n" + Launch + "send Canvas/ResetBtn clickRstBtn\nwait 0.1\ndump\nwait 1.5\ndump\nsend Canvas/ResetBtn clickRstBtn\nwait 0.1\ndump", "--seed", "1", "--prefs", prefs);
            string[] d = Dumps(output);
            Assert.Equal(0, CubesAt(d[1], "0.00, 1.12, -4.00"));
            Assert.Equal(1, CubesAt(d[2], "0.00, 1.12, -4.00"));
            Assert.Equal(1, CubesAt(d[3], "0.00, 1.12, -4.00"));

            // Sets a score and shows the menu directly so that the Reload button can be clicked.
            Gm._score = 7;
            GameObject.Find("Canvas").transform.Find("Menu").gameObject.SetActive(true);
            string reloaded = Harness.Then("send Canvas/Menu/ReloadBtn clickReloadBtn\nwait 0.1\ndump");
            Assert.Contains("ScoreText text \"7\"", reloaded);
            Assert.DoesNotContain("/Canvas/Menu", reloaded);
            Assert.Equal(1, CubesAt(reloaded, "0.00, 1.12, -4.00"));
            // The saved file keeps score 7, and the record as the string "2".
            Assert.Contains("\"score\":7,\"record\":\"2\"", File.ReadAllText(prefs));
            File.Delete(prefs);
        }
    }
}
