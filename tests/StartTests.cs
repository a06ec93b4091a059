/*
 * Checks side A's start and a few helpers the scene sets up: the loading screen and aim giving way
 * to the board, the tip lifetime, the md5 script, money formatting and the JSON unescaping in
 * RequestServer. Harness.Run("") starts a run with no commands, so that scene objects and
 * singletons exist for the direct calls that follow.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void SideAComesUpWithBoardLevelAndMusic()
        {
            string output = Harness.Run("dump\nwait 6\ndump", "--seed", "1");
            // Splitting at the 6-second dump header separates the loading dump from the board
            // dump.
            string before = output.Substring(0, output.IndexOf("time 6.00"));
            string after = output.Substring(output.IndexOf("time 6.00"));
            Assert.Contains("/Canvas/LoadingImage", before);
            Assert.Contains("/aim", before);
            Assert.DoesNotContain("/Canvas/LoadingImage", after);
            Assert.DoesNotContain("/aim", after);
            Assert.Contains("LevelText text \"Lv.1\"", after);
            Assert.Contains("ScoreText text \"0/3\"", after);
            Assert.Contains("AudioSource Main Camera[4] Play", output);
            Assert.Contains("cube mage at (-1.20", after);
            Assert.Contains("cube bomb at (1.20", after);
            Assert.Contains("at (0.00, 1.12, -4.00)", after);
            // createRandomCubes spawns every cell on both sides: 4, 8 or 12 cubes in rows of 2, 4, 8.
            int rows = Regex.Matches(after, @"cube (2|4|8) at \(-?\d\.\d\d, \d\.\d\d, [34]\.50\)").Count;
            Assert.Contains(rows, new[] { 4, 8, 12 });
        }

        [Fact]
        public void TipShowsItsTextAndGoesAfterTwoSeconds()
        {
            // The tip appears at 1.0s; the dumps at 2.9s and 3.1s fall just inside and just past
            // its two seconds.
            string output = Harness.Run("wait 1\nsend GTips ShowInfo no more chances\ndump\nwait 1.9\ndump\nwait 0.2\ndump");
            // Split on "time " without a newline, so dumps[0] is the text before the first dump.
            string[] dumps = output.Split("time ");
            Assert.Contains("MaingTip(Clone)/Text text \"no more chances\"", dumps[1]);
            Assert.Contains("MaingTip(Clone)/Text text \"no more chances\"", dumps[2]);
            Assert.DoesNotContain("MaingTip(Clone)", dumps[3]);
        }

        [Fact]
        public void Md5HashesItsInputWhenTheSceneWakes()
        {
            Harness.Run("");
            md5 script = GameObject.Find("md5").GetComponent<md5>();
            // The expected digest is the MD5 of the same input string's UTF-8 bytes, written as
            // lower-case hex.
            byte[] digest = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(script.inputString));
            Assert.Equal(System.Convert.ToHexString(digest).ToLowerInvariant(), script.hashString);
        }

        [Fact]
        public void FormatMoneyAddsTheUnitOfItsType()
        {
            Assert.Equal("1.5元", FormatMoney.FormatGameMoney(1, 1.5f));
            Assert.Equal("3金币", FormatMoney.FormatGameMoney(2, 3f));
            // Any type other than 1 or 2 gives "1", whatever the amount.
            Assert.Equal("1", FormatMoney.FormatGameMoney(7, 9f));
        }

        [Fact]
        public void FormConversionTurnsUnicodeEscapesIntoCharacters()
        {
            Harness.Run("");
            string json = LitJson.JsonMapper.ToJson(new System.Collections.Generic.Dictionary<string, string> { { "msg", "中文" } });
            Assert.Contains("\\u", json);
            Assert.Equal("{\"msg\":\"中文\"}", RequestServer._instance.Form_Conversion(json));
        }
    }
}
