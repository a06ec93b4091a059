// Builds the main scene and the prefabs as the game's scripts look them up: names, tags and
// wiring come from the scripts; art is a blank placeholder.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Scene
    {
        /// <summary>
        /// Set by Load before Hud runs; every HUD element built by Hud and Item is parented to it.
        /// </summary>
        static GameObject canvas;

        /// <summary>
        /// The parent is attached before callers set any position, so the positions UI sets
        /// afterwards are world positions, not offsets from the parent.
        /// </summary>
        static GameObject Obj(string name, GameObject parent = null, string tag = null, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            if (tag != null) go.tag = tag;
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>A UI object: its centre at screen (x, y), y up, and its size.</summary>
        static GameObject UI(string name, GameObject parent, float x, float y, float w, float h, string tag = null, params Type[] components)
        {
            // RectTransform is always the first component type, so the cast below holds.
            // Coordinates are pixels on the 1080 by 1920 canvas set up in Load, where (540, 960)
            // is the centre.
            Type[] all = new Type[components.Length + 1];
            all[0] = typeof(RectTransform);
            components.CopyTo(all, 1);
            GameObject go = Obj(name, parent, tag, all);
            RectTransform rt = (RectTransform)go.transform;
            rt.position = new Vector3(x, y, 0);
            rt.sizeDelta = new Vector2(w, h);
            return go;
        }

        /// <summary>
        /// The text copies its parent's centre and size, so the parent must already be a UI object.
        /// raycastTarget is turned off so pointer hits pass to the panel or button underneath.
        /// </summary>
        static Text Label(string name, GameObject parent, string text = "", string tag = null)
        {
            RectTransform p = (RectTransform)parent.transform;
            Text t = UI(name, parent, p.position.x, p.position.y, p.sizeDelta.x, p.sizeDelta.y, tag, typeof(Text)).GetComponent<Text>();
            t.text = text;
            t.raycastTarget = false;
            return t;
        }

        /// <summary>
        /// The component order is RectTransform, Image, then the extras, so every panel has an
        /// Image whose fill and sprite Dump can print.
        /// </summary>
        static GameObject Panel(string name, GameObject parent, float x, float y, float w, float h, string tag = null, params Type[] components)
        {
            Type[] all = new Type[components.Length + 1];
            all[0] = typeof(Image);
            components.CopyTo(all, 1);
            return UI(name, parent, x, y, w, h, tag, all);
        }

        /// <summary>
        /// A 1x1 texture, which Dump prints as sprite 1x1.
        /// </summary>
        static Sprite Blank(string name)
        {
            Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }

        /// <summary>Builds the scene and the prefabs, then wakes them as a scene load does.</summary>
        public static void Load(string server)
        {
            // While loading, AddComponent wakes nothing, so fields such as LoadingView, _Domain
            // and the GM wiring can be set before any Awake or OnEnable reads them. EndLoad then
            // wakes the active objects in scene-list order.
            Engine.BeginLoad();
            // Prefabs are built first and registered with Resources, so they are in place before
            // any script wakes and asks for them.
            Prefabs();

            Obj("JavaAndUnity", null, null, typeof(JavaAndUnity));
            // The canvas covers the whole 1080 by 1920 screen, and the loading panel fills it.
            canvas = UI("Canvas", null, 540, 960, 1080, 1920, "Canvas", typeof(Canvas));
            GameObject loading = Panel("LoadingImage", canvas, 540, 960, 1080, 1920);
            RequestServer requestServer = Obj("RequestServer").AddComponent<RequestServer>();
            requestServer.LoadingView = loading;
            // A trailing slash is removed, so a server given as host/ or as host sets the same
            // domain; without the option the domain keeps its default.
            if (server != null) requestServer._Domain = server.TrimEnd('/');
            Obj("ADConfig", null, null, typeof(ADConfig));
            GameObject uiViewFather = UI("UIViewFather", canvas, 540, 960, 1080, 1920);
            Obj("UIControl", null, null, typeof(UIControl));
            Obj("ShowInfoAd", null, null, typeof(ShowInfoAd));
            Obj("md5", null, null, typeof(md5));
            Obj("TouchIgnore", null, null, typeof(TouchIgnore));
            Obj("CoordinateTransformation", null, null, typeof(CoordinateTransformation));
            Obj("AllEnum", null, null, typeof(AllEnum));
            Obj("FormatMoney", null, null, typeof(FormatMoney));
            Obj("DorneZoDemoScript", null, null, typeof(DorneZoDemoScript));
            CallEachAndroidAndUnity bridge = Obj("CallEachAndroidAndUnity").AddComponent<CallEachAndroidAndUnity>();
            bridge.but = Obj("BridgeCube");
            bridge.str = Label("BridgeText", UI("BridgeTextBox", canvas, 540, 1700, 400, 40));
            LocalHTMLSceneManager local = Obj("LocalHTMLSceneManager").AddComponent<LocalHTMLSceneManager>();
            local.fileName = "local.html";
            local.htmlText = "<html><body><p>Page from text.</p></body></html>";
            TopSceneManager top = Obj("TopSceneManager").AddComponent<TopSceneManager>();
            top.webview = Obj("WebView", null, null, typeof(UniWebView));
            UniWebView countDownPage = top.webview.GetComponent<UniWebView>();
            // The url points at local.html in streaming assets, the same file name given to the
            // LocalHTMLSceneManager above.
            countDownPage.url = UniWebViewHelper.streamingAssetURLForPath("local.html");
            countDownPage.loadOnStart = true;
            countDownPage.autoShowWhenLoadComplete = true;
            // The web view is made inactive before EndLoad, which skips inactive objects, so its
            // Awake and OnEnable wait until something activates it.
            top.webview.SetActive(false);
            top.countDownText = Label("CountDownText", UI("CountDownBox", canvas, 540, 1660, 200, 40));
            Obj("EventSystem", null, null, typeof(UnityEngine.EventSystems.EventSystem));

            // MainCamera is the tag Unity's Camera.main looks up; Dump uses that camera for screen
            // positions.
            GameObject cam = Obj("Main Camera", null, "MainCamera", typeof(Camera));
            for (int i = 0; i < 9; i++) cam.AddComponent<AudioSource>();
            cam.transform.position = new Vector3(0, Camera.Height, 0);

            // The board and HUD are created after the camera and all manager objects, so they come
            // later in the list EndLoad walks and their scripts wake after the managers.
            Board();
            Hud(uiViewFather);
            Engine.EndLoad();
        }

        /// <summary>
        /// Builds the play area. The line marker sits at z -3 and the aim point just above the
        /// line's height. The side walls' inner faces lie at x ±2.35 (centre ±2.45 less half the
        /// 0.2 thickness), and the far wall's inner face lies at z 5.4.
        /// </summary>
        static void Board()
        {
            Obj("line", null, "line").transform.position = new Vector3(0, 0.67f, -3f);
            Wall("WallLeft", new Vector3(-2.45f, 2f, 0), new Vector3(0.2f, 4f, 16f));
            Wall("WallRight", new Vector3(2.45f, 2f, 0), new Vector3(0.2f, 4f, 16f));
            Wall("WallFar", new Vector3(0, 2f, 5.5f), new Vector3(5f, 4f, 0.2f));
            Obj("aim").transform.position = new Vector3(0, 0.68f, 0);
        }

        /// <summary>
        /// Walls are tagged Wall and carry only a BoxCollider sized in local units; the side walls
        /// reach 8 units each way along z.
        /// </summary>
        static void Wall(string name, Vector3 position, Vector3 size)
        {
            GameObject wall = Obj(name, null, "Wall", typeof(BoxCollider));
            wall.transform.position = position;
            wall.GetComponent<BoxCollider>().size = size;
        }

        /// <summary>
        /// The names and tags here are the ones the scripts look up, so renaming one can leave a
        /// script without its object. Several children share the name Text and are told apart only
        /// by their parent.
        /// </summary>
        static void Hud(GameObject uiViewFather)
        {
            Panel("ScoreProg", canvas, 540, 1880, 400, 20);
            Label("ScoreText", UI("ScoreBox", canvas, 540, 1850, 300, 40), "", "ScoreText");
            Label("LevelText", UI("LevelBox", canvas, 300, 1880, 150, 40), "", "LevelText");

            GameObject menu = Panel("Menu", canvas, 540, 960, 800, 600, "Menu");
            // Built with UI rather than Label, so it keeps its own rect instead of copying the
            // menu's.
            UI("GradeLvNumText", menu, 540, 1150, 700, 80, null, typeof(Text)).GetComponent<Text>().raycastTarget = false;
            GameObject cont = Panel("ContinueBtn", menu, 540, 900, 300, 100, null, typeof(ContinueBtnController));
            Label("Text", cont);
            Panel("ReloadBtn", menu, 540, 760, 300, 100, null, typeof(ReloadBtnController));
            Panel("ResetBtn", canvas, 1010, 1880, 100, 60, null, typeof(ResetBtnController));

            GameObject cash = Panel("CashPanel", canvas, 540, 960, 120, 50, "CashPanel");
            Label("Text", cash);
            Panel("DiamondPanel", canvas, 540, 960, 120, 50, "DiamondPanel");
            Panel("SuspensionAward", canvas, 1010, 1400, 120, 120, "SuspensionAward", typeof(SuspensionAwardBtnController));

            GameObject money = Panel("MoneyBg", canvas, 800, 1880, 300, 60, "MoneyBg", typeof(MoneyTopBtnControlle));
            Label("CashBalance", money, "", "CashBalance");
            UI("CashSlider", money, 800, 1840, 300, 20, null, typeof(Slider));
            GameObject hint = Panel("CashHint", money, 800, 1800, 300, 40);
            Label("CashHintText", hint);

            GameObject left = Item("LeftItem", 70);
            GameObject right = Item("RightItem", 1010);

            GameObject gx = Panel("GXHDITEM", canvas, 540, 960, 900, 1200);
            GameObject congratulation = UI("CongratulationView", gx, 540, 1100, 800, 600);
            Panel("LeftImg", congratulation, 540, 1100, 200, 200);
            Panel("RithtImg", congratulation, 540, 1100, 200, 200);
            Panel("InfoAD", gx, 540, 600, 800, 400);

            GameObject pass = Panel("passReward", canvas, 70, 1400, 120, 120, null, typeof(passRewardAndSuspend));
            // The corner mark is both a child of passReward and its cornerMark field, and the
            // field is set before EndLoad wakes the script.
            GameObject corner = Panel("cornerMark", pass, 110, 1440, 40, 40);
            Label("Text", corner);
            pass.GetComponent<passRewardAndSuspend>().cornerMark = corner;

            GameObject icon = Panel("PlayerIcon", canvas, 70, 1870, 100, 100, null, typeof(HeadPortraitBtnController));
            HeadPortraitBtnController head = icon.GetComponent<HeadPortraitBtnController>();
            head.image = icon.GetComponent<Image>();
            head.mainSetIcon = Panel("SetBtn", canvas, 70, 1760, 80, 80);

            GameObject tips = UI("GTips", canvas, 540, 1000, 600, 100, null, typeof(GTips));
            GameObject tip = Panel("MaingTip", tips, 540, 1000, 600, 100);
            Label("Text", tip);
            // MaingTip starts inactive and is handed to GTips, so it stays asleep until shown.
            tip.SetActive(false);
            tips.GetComponent<GTips>().MaingTip = tip;

            UI("NewNumberParent", canvas, 540, 960, 1080, 1920, null, typeof(FristNewNumberControl));

            GameObject set = UI("SetPanel", canvas, 540, 1760, 1080, 100, null, typeof(VibrateBtnController));
            Label("Text", Panel("VibrateBtn", set, 300, 1760, 200, 80, null, typeof(Button)));
            Label("Text", Panel("VoiceBtn", set, 540, 1760, 200, 80, null, typeof(Button)));

            GameObject tool = UI("HaapyTool", canvas, 540, 1760, 400, 60, null, typeof(HaapyTool));
            tool.GetComponent<HaapyTool>().FKView = Panel("FKView", tool, 540, 960, 800, 800);
            Panel("TaskBtn", canvas, 1010, 1600, 100, 100, null, typeof(GaoeTaskBtnController));
            Panel("TestBtn", canvas, 1010, 1760, 100, 60, null, typeof(TestBtnController));

            // InnerBox is created last, and its GM is given LeftItem, RightItem and GXHDITEM
            // before EndLoad, so GM's Awake already sees them set.
            GameObject box = Obj("InnerBox", null, "InnerBox", typeof(Rigidbody), typeof(GM));
            GM gm = box.GetComponent<GM>();
            gm.LeftItem = left;
            gm.RightItem = right;
            gm.GXHDITEM = gx;
        }

        /// <summary>
        /// A 120-pixel panel at height 200 with an AddBtn 40 pixels right of and below its centre;
        /// for LeftItem at x 70 that puts AddBtn at (110, 160).
        /// </summary>
        static GameObject Item(string name, float x)
        {
            GameObject item = Panel(name, canvas, x, 200, 120, 120);
            Panel("AddBtn", item, x + 40, 160, 40, 40);
            Label("Text", item);
            return item;
        }

        static void Prefabs()
        {
            // Makes one cube prefab per entry of _cubeLevel, read from a GM created with new and
            // attached to no object. An entry n gives the path Prefabs/Cube_n and the tag n.
            foreach (string n in new GM()._cubeLevel) Cube("Cube_" + n, n);
            // The two special cubes differ only in their tag and in the added
            // SpecialCubeController.
            Cube("Cube_Mage", "mage", typeof(SpecialCubeController));
            Cube("Cube_Bomb", "bomb", typeof(SpecialCubeController));
            Resources.Register("Prefabs/explosion", Obj("explosion", null, null, typeof(ParticleSystem)));
            Resources.Register("Prefabs/Confetti", Obj("Confetti", null, null, typeof(ParticleSystem)));

            // Prefab roots have no parent and take the full canvas size, so their children use the
            // same canvas coordinates as the scene.
            GameObject number = UI("NewNumberBg", null, 540, 960, 1080, 1920, null, typeof(EveryNewNumberView));
            EveryNewNumberView every = number.GetComponent<EveryNewNumberView>();
            every.XinXiLiu = Panel("XinXiLiu", number, 540, 500, 800, 400);
            every.OneView = Panel("OneView", number, 540, 1100, 800, 600);
            every.OneNumTxt = Label("OneNumTxt", UI("OneNumBox", every.OneView, 540, 1250, 400, 80));
            every.OneRewardTxt = Label("OneRewardTxt", UI("OneRewardBox", every.OneView, 540, 1150, 400, 60));
            every.CongratulationView = Panel("CongratulationView", number, 540, 1100, 800, 600);
            every.CongratulationAwardTxt = Label("CongratulationAwardTxt", UI("AwardBox", every.CongratulationView, 540, 1150, 400, 60));
            Resources.Register("Prefabs/UIPrefabs/NewNumberBg", number);

            GameObject pack = UI("RedPackView", null, 540, 960, 1080, 1920, null, typeof(RedPackView));
            RedPackView view = pack.GetComponent<RedPackView>();
            view.XinXiLiu = Panel("XinXiLiu", pack, 540, 500, 800, 400);
            view.NormalReadPackBG = Panel("NormalReadPackBG", pack, 540, 1100, 800, 700);
            view.TopText = Label("TopText", UI("TopBox", view.NormalReadPackBG, 540, 1350, 600, 60));
            view.MiddleText = Label("MiddleText", UI("MiddleBox", view.NormalReadPackBG, 540, 1100, 600, 60));
            view.BottomText = Label("BottomText", UI("BottomBox", view.NormalReadPackBG, 540, 850, 600, 60));
            view.OpenReadPackBG = Panel("OpenReadPackBG", pack, 540, 1100, 800, 700);
            view.TipText = Label("TipText", UI("TipBox", view.OpenReadPackBG, 540, 1350, 600, 60));
            view.TipTwoText = Label("TipTwoText", UI("TipTwoBox", view.OpenReadPackBG, 540, 1250, 600, 60));
            view.AddMoneyText = Label("AddMoneyText", UI("AddMoneyBox", view.OpenReadPackBG, 540, 1100, 600, 60));
            view.BalanceText = Label("BalanceText", UI("BalanceBox", view.OpenReadPackBG, 540, 950, 600, 60));
            // Only the closed red pack shows at first; the open view starts inactive, and clones
            // copy that state because cloning copies each object's active flag.
            view.OpenReadPackBG.SetActive(false);
            Resources.Register("Prefabs/UIPrefabs/RedPackView", pack);

            GameObject setView = UI("SetView", null, 540, 960, 1080, 1920, null, typeof(mySetUp));
            mySetUp setUp = setView.GetComponent<mySetUp>();
            setUp.voiceBtn = Panel("VoiceBtn", setView, 700, 1200, 200, 80, null, typeof(Button)).GetComponent<Button>();
            setUp.shankBtn = Panel("ShankBtn", setView, 380, 1200, 200, 80, null, typeof(Button)).GetComponent<Button>();
            setUp.voiceText = Label("VoiceText", UI("VoiceBox", setView, 700, 1120, 200, 40));
            setUp.shankText = Label("ShankText", UI("ShankBox", setView, 380, 1120, 200, 40));
            setUp.uidText = Label("UidText", UI("UidBox", setView, 540, 1400, 600, 40));
            // The four icons are blank 1x1 sprites named after their state.
            setUp.voiceOpenImg = Blank("voiceOpen");
            setUp.voiceCloseImg = Blank("voiceClose");
            setUp.shankOpenImg = Blank("shankOpen");
            setUp.shankCloseImg = Blank("shankClose");
            setUp.FKView = Panel("FKView", setView, 540, 960, 800, 800);
            // FKView starts inactive in the prefab, so every clone's FKView starts inactive too.
            setUp.FKView.SetActive(false);
            Resources.Register("Prefabs/UIPrefabs/SetView", setView);
        }

        /// <summary>
        /// Each cube gets a BoxCollider 0.9 units wide, a Rigidbody, and the global Collider
        /// component that Dump uses to list it as a cube. Extra components are added after these,
        /// and the object is registered as Prefabs/ plus its name.
        /// </summary>
        static void Cube(string path, string tag, params Type[] extra)
        {
            GameObject cube = Obj(path, null, tag, typeof(BoxCollider), typeof(Rigidbody), typeof(global::Collider));
            cube.GetComponent<BoxCollider>().size = new Vector3(0.9f, 0.9f, 0.9f);
            foreach (Type t in extra) cube.AddComponent(t);
            Resources.Register("Prefabs/" + path, cube);
        }
    }
}
