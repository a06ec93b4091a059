/*
 * Runs scenes with web views and checks the log lines that each show, hide or load writes, and the
 * web view state line in dumps. Other tests call the coordinate helper and the Android bridge
 * directly after an empty run, or send presses to see what TouchIgnore logs.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Web views, the count-down page, the Android bridge demo, the coordinate helper and TouchIgnore.</summary>
    public class WebTests
    {
        [Fact]
        public void HaapyToolOpensPolicyPagesWithInsetsAndAUserCloseHidesThem()
        {
            // Opens the user policy, closes it as the user would, then opens the privacy policy
            // from the same tool.
            string output = Harness.Run("wait 1\nsend Canvas/HaapyTool onBtnGoYHXY\ndump\nsend Canvas/HaapyTool UserClose\ndump\nsend Canvas/HaapyTool onBtnGoYSXY\ndump");
            string[] dumps = output.Split("time ");
            // Pages open with no toolbar and 5-unit insets on all four sides.
            Assert.Contains("UniWebView Show http://policy.example/H5/2048/user-policy.html toolbar False insets (5, 5, 5, 5)", output);
            Assert.Contains("/Canvas/HaapyTool web view shown http://policy.example/H5/2048/user-policy.html", dumps[1]);
            Assert.Contains("/Canvas/HaapyTool web view hidden", dumps[2]);
            Assert.Contains("/Canvas/HaapyTool web view shown http://policy.example/H5/2048/2048-privacy-policy.html", dumps[3]);
        }

        [Fact]
        public void SettingsViewOpensItsPagesWithInsetsAndAUserCloseHidesThem()
        {
            string output;
            using (GameServer server = new GameServer())
            {
                const string view = "send Canvas/UIViewFather/SetView ";
                // Opens the settings view from the player icon, then its help page, then closes
                // the page as the user would.
                output = Harness.Run("wait 3\nsend Canvas/PlayerIcon onOpenSet\nwait 0.1\n" + view + "onBtnGoHelp\ndump\n" + view + "UserClose\ndump",
                    "--side", "B", "--server", server.Url);
            }
            string[] dumps = output.Split("time ");
            Assert.Contains("UniWebView Show https://www.baidu.com/ toolbar False insets (5, 5, 5, 5)", output);
            Assert.Contains("/Canvas/UIViewFather/SetView web view shown https://www.baidu.com/", dumps[1]);
            Assert.Contains("/Canvas/UIViewFather/SetView web view hidden", dumps[2]);
        }

        [Fact]
        public void LocalPageLoadsFromTheShippedFileAndFromTextIntoOneWebViewObject()
        {
            string output = Harness.Run("send LocalHTMLSceneManager LoadFromFile\nsend LocalHTMLSceneManager LoadFromText\ndump");
            // The file load reads the shipped local.html and logs its length and text.
            Assert.Matches(@"UniWebView Load file:///\S+/StreamingAssets/local\.html \(\d+ chars\) .*Local page shipped with the game\.", output);
            Assert.Contains("UniWebView LoadHTMLString <html><body><p>Page from text.</p></body></html>", output);
            // Captures the state line of the /WebView node: after both loads it still shows the
            // file URL.
            Match webView = Regex.Match(output, @"\n/WebView (.*)\n");
            // Exactly one node, so the text load reused the web view that the file load created.
            Assert.Single(Regex.Matches(output, @"\n/WebView"));
            Assert.Matches(@"^web view shown file:///\S+local\.html$", webView.Groups[1].Value);
        }

        [Fact]
        public void TopSceneCountsDownOnceASecondThenShowsItsWebViewAndStops()
        {
            // Dumps at 1.1s, 9.1s, 10.1s and 13.1s: a count starting at 10 falls by one each
            // second and reaches 0 at 10s.
            string[] dumps = Harness.Run("wait 1.1\ndump\nwait 8\ndump\nwait 1\ndump\nwait 3\ndump").Split("time ");
            Assert.Contains("CountDownText text \"Show web view in 9s\"", dumps[1]);
            Assert.Contains("CountDownText text \"Show web view in 1s\"", dumps[2]);
            Assert.DoesNotContain("/WebView", dumps[2]);
            Assert.Contains("CountDownText text \"Show web view in 0s\"", dumps[3]);
            Assert.Matches(@"\n/WebView web view shown file:///\S+/StreamingAssets/local\.html\n", dumps[3]);
            // Three seconds later the text still reads 0s: the count stops there instead of going
            // negative.
            Assert.Contains("CountDownText text \"Show web view in 0s\"", dumps[4]);
        }

        [Fact]
        public void BridgeShowsHostTextAndTurnsTheCubeAndANonNumberAngleThrows()
        {
            // Two turns of 30 and 15.5 degrees, then a word that cannot be parsed as an angle.
            string output = Harness.Run("send CallEachAndroidAndUnity javaToUnity hello from host\nsend CallEachAndroidAndUnity RotateCube 30\n" +
                "send CallEachAndroidAndUnity RotateCube 15.5\nsend CallEachAndroidAndUnity RotateCube ninety\ndump");
            Assert.Contains("BridgeText text \"hello from host\"", output);
            Assert.Contains("FormatException: The input string 'ninety'", output);
            // 30 + 15.5 = 45.5 degrees about y; the failed parse leaves the angle as it was.
            Assert.Contains("/BridgeCube rotation (0.0, 45.5, 0.0)", output);
        }

        [Fact]
        public void BridgeReachesTheHostThroughTheCurrentActivity()
        {
            Harness.Run("");
            System.IO.StringWriter log = new System.IO.StringWriter();
            // Debug output goes to a StringWriter for the call, then back to the console.
            Debug.Out = log;
            CallEachAndroidAndUnity.UnityCallJava();
            Debug.Out = System.Console.Out;
            // The call logs the host method name with its test parameter.
            Assert.Contains("UnityCallJavaToSting 测试参数", log.ToString());
        }

        [Fact]
        public void CoordinateHelperPlacesWorldPointsAndRectanglesInUIRectangles()
        {
            Harness.Run("");
            CoordinateTransformation helper = CoordinateTransformation._instance;
            RectTransform canvas = (RectTransform)GameObject.Find("Canvas").transform;
            GameObject line = GameObject.Find("line"); // board (0, 0.67, -3): screen (540, 550)
            // With the canvas centred on (540, 960) at scale 1, screen y 550 becomes 550 - 960 =
            // -410 in canvas space.
            Assert.Equal(new Vector3(0, -410, 0), helper.CalWorldPositionToLocalRect(canvas, line.transform.position));

            // A rectangle on a world-space canvas over the line.
            RectTransform label = (RectTransform)new GameObject("LineLabel", typeof(RectTransform)).transform;
            // Placed at the line's world point, the new rectangle maps to the same canvas point.
            label.position = line.transform.position;
            Assert.Equal(new Vector2(0, -410), helper.CalPositionAt(label, canvas));

            RectTransform box = (RectTransform)GameObject.Find("Canvas/CountDownBox").transform;
            // SetUIPosition sets the box's anchored position, which puts it at screen (540, 550).
            helper.SetUIPosition(line, box);
            Assert.Equal(new Vector2(0, -410), box.anchoredPosition);
            Assert.Equal(new Vector3(540, 550, 0), box.position);
            // The parent's plane is hit even where its rectangle does not hold the point, so the text still moves.
            RectTransform text = (RectTransform)GameObject.Find("Canvas/BridgeTextBox/BridgeText").transform;
            helper.SetUIPosition(line, text);
            Assert.Equal(new Vector3(540, 550, 0), text.position);
        }

        [Fact]
        public void TouchIgnoreRecordsWhetherAPressIsOnUI()
        {
            // Two presses at 2.5s: one at y 1880 over the score bar and one at y 1300 away from
            // any UI.
            string output = Harness.Run("wait 2.5\ndown 540 1880\nup 540 1880\ndown 540 1300\nup 540 1300");
            int onScoreBar = output.IndexOf("[2.50] 鼠标按下时是否是ui：True");
            Assert.True(onScoreBar >= 0);
            // The False line must come after the True one, matching the order of the presses.
            Assert.True(output.IndexOf("[2.50] 鼠标按下时是否是ui：False") > onScoreBar);
        }
    }
}
