// The MainGame scene, built in code as Unity's scene file would hold it: the objects the scripts
// look up, with their inspector values.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the MainGame scene. Its character helper is also used by EditorScene to make the editor's
/// player.
/// </summary>
public static class MainScene
{
    public static void build(Host host)
    {
        // Build order: the camera, then the MainGame root with its audio, touch manager and
        // MainGame, then the three asides, then the world, startup stage and scene stage under the
        // root.
        Make.obj("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);

        GameObject root = Make.obj("MainGame");
        root.AddComponent<AudioSource>();
        root.AddComponent<AudioPlayer>();
        root.AddComponent<TouchEventManager>();
        MainGame game = root.AddComponent<MainGame>();
        game.versionText = "v0.1";
        game.OnOffTextList = true;
        // The asides are assets made by Prefabs.aside, not children of the root. Each page is an
        // AsideCurtainData whose lines are white at size 36.
        game.startupAside = Prefabs.aside<GameAside>("StartupAside");
        game.startupAside.asideCurtainDataList.Add(Prefabs.page("你出生在一个普通的家庭", "从三岁开始, 你的童年开始了"));
        game.startupAside.asideCurtainDataList.Add(Prefabs.page("好好长大吧"));
        game.endAside = Prefabs.aside<GameAside>("EndAside");
        game.endAside.asideCurtainDataList.Add(Prefabs.page("你十二岁了", "童年结束了"));
        GameAsideDeath death = Prefabs.aside<GameAsideDeath>("DeathAside");
        // The death aside also gets its own curtain built directly on its canvas, black with a red
        // line at size 48, and its cause and age texts are placed on that curtain.
        AsideCurtain dc = Prefabs.curtain(death.GetComponentInChildren<Canvas>().transform, "DeathCurtain", Color.black);
        dc.asideTextList.Add(Prefabs.line("你死了", 48, Color.red));
        death.cause = Make.text("cause", dc.transform);
        death.age = Make.text("age", dc.transform);
        game.deathAside = death;

        buildWorld(root.transform);
        buildStartupStage(root.transform);
        buildSceneStage(host, root.transform);
    }

    static void buildWorld(Transform root)
    {
        // GameWorldManager's config, time, lights, scene manager, player and character manager are
        // set directly, as the inspector would set them.
        GameObject go = Make.obj("GameWorldManager", root);
        GameWorldManager world = go.AddComponent<GameWorldManager>();
        world.system = new GameWorldManager.SystemConfig();
        world.gameTime = new GameWorldManager.GameTime();
        GameObject lightAudio = Make.obj("MainLightAudioPlayer", go.transform);
        lightAudio.AddComponent<AudioSource>();
        lightAudio.AddComponent<AudioPlayer>();
        world.worldLight = Make.obj("WorldLight", go.transform).AddComponent<Light>();
        world.sceneManager = Make.obj("GameSceneManager", go.transform).AddComponent<GameSceneManager>();

        Player player = character<Player>("Player", go.transform);
        player.info = new CharacterData();
        player.subInfo = new CharacterSubData();
        // The player has its own act canvas, and three stat-increase labels that start hidden.
        player.actCanvas = Make.ui("ActCanvas", player.transform).AddComponent<Canvas>();
        player.uiConUp = Make.text("uiConUp", player.transform, "体质↑").gameObject;
        player.uiWisUp = Make.text("uiWisUp", player.transform, "智慧↑").gameObject;
        player.uiCharmUp = Make.text("uiCharmUp", player.transform, "魅力↑").gameObject;
        player.uiConUp.SetActive(false);
        player.uiWisUp.SetActive(false);
        player.uiCharmUp.SetActive(false);

        GameObject cm = Make.obj("GameCharacterManager", go.transform);
        world.characterManager = cm.AddComponent<GameCharacterManager>();
        // The last argument becomes homeId. 1001 and 2001 match Home1001 and Shop2001 in
        // EditorScene's table.
        npc(cm.transform, "Npc_Xiaoming", 2, "小明", 1001);
        npc(cm.transform, "Npc_Laowang", 3, "老王", 2001);
    }

    static void npc(Transform parent, string objName, int id, string name, int home)
    {
        // info is used as the Npc component leaves it. Unlike the player, no CharacterData is
        // assigned here.
        Npc n = character<Npc>(objName, parent);
        n.cId = id;
        n.info.Name = name;
        n.info.Age = 8;
        n.info.homeId = home;
        n.moveSpeed = 2f;
    }

    /// <summary>
    /// A character with its animator (one AnimState per animation, each with a head sprite) and
    /// its speech and thought bubbles.
    /// </summary>
    public static T character<T>(string name, Transform parent) where T : Character
    {
        GameObject go = Make.obj(name, parent);
        // Every character starts at (0, -2, -1) with a 1 by 2 collider, before its component is
        // added.
        go.transform.position = new Vector3(0, -2, -1);
        EngineHost.SetColliderSize(go.AddComponent<BoxCollider2D>(), new Vector2(1, 2));
        T c = go.AddComponent<T>();
        GameObject anim = Make.obj("CharacterAnimator", go.transform);
        // Nine animation states. faceType is Back only for names ending in "Back" (Idle_Back,
        // Sit_Back, Sitting_Back), so Run, Sleep and Sleeping count as Front.
        foreach (string state in new[] { "Idle_Front", "Idle_Back", "Run", "Sit_Front", "Sit_Back", "Sitting_Front", "Sitting_Back", "Sleep", "Sleeping" })
        {
            AnimState s = Make.obj(state, anim.transform).AddComponent<AnimState>();
            s.stateName = state;
            s.faceType = state.EndsWith("Back") ? CharacterAnimator.FaceType.Back : CharacterAnimator.FaceType.Front;
            s.headSprite = Make.sprite("Head", s.transform);
        }
        // CharacterAnimator is added only after all its AnimState children exist.
        anim.AddComponent<CharacterAnimator>();
        // Say and Think hang on the character object itself, not on the animator.
        c.uiSayText = Make.text("Say", go.transform);
        c.uiThinkText = Make.text("Think", go.transform);
        return c;
    }

    static void buildStartupStage(Transform root)
    {
        // The startup stage's UI. Its confirm panel starts inactive, so Host.find cannot reach the
        // yes and no buttons until the panel is shown.
        GameObject go = Make.obj("GameStartupStage", root);
        go.AddComponent<GameStartupStage>();
        GameObject uiGo = Make.ui("GameStartupUI", go.transform);
        GameStartupUI ui = uiGo.AddComponent<GameStartupUI>();
        Make.text("Title", uiGo.transform, "童年");
        ui.uiNewGameBtn = Make.button("uiNewGameBtn", uiGo.transform, "新游戏");
        ui.uiOldGameBtn = Make.button("uiOldGameBtn", uiGo.transform, "继续游戏");
        ui.uiNewGameConfirm = Make.panel("uiNewGameConfirm", uiGo.transform, false);
        Make.text("Text", ui.uiNewGameConfirm, "开始新游戏会覆盖存档, 确定吗?");
        ui.uiNewGameYesBtn = Make.button("uiNewGameYesBtn", ui.uiNewGameConfirm, "确定");
        ui.uiNewGameNoBtn = Make.button("uiNewGameNoBtn", ui.uiNewGameConfirm, "取消");

        // The startup show is an asset, not a scene child, and gets a blank MovieTexture.
        GameObject show = Make.asset("GameStartupShow");
        show.AddComponent<AudioSource>();
        ui.startupShow = show.AddComponent<GameStartupShow>();
        ui.startupShow.mov = new MovieTexture();
    }

    static void buildSceneStage(Host host, Transform root)
    {
        GameObject go = Make.obj("GameSceneStage", root);
        GameSceneStage stage = go.AddComponent<GameSceneStage>();

        // The buff button and the task slider are UI assets handed to the stage as templates. The
        // slider's range is 0 to 100 and not limited to whole numbers.
        GameObject buffBtn = Make.asset("BuffButton", true);
        buffBtn.AddComponent<Image>();
        stage.uiObjBuffBtn = buffBtn.AddComponent<Button>();
        Make.text("Text", buffBtn.transform);
        GameObject slider = Make.asset("TaskBuffSlider", true);
        stage.uiObjTaskBuffSlider = slider.AddComponent<Slider>();
        EngineHost.SetSliderRange(stage.uiObjTaskBuffSlider, 0, 100, false);
        Make.text("Text", slider.transform);

        GameObject uiGo = Make.ui("GameSceneUI", go.transform);
        // The scene UI canvas is 1920 by 1080.
        Make.size(uiGo.transform, 1920, 1080);
        uiGo.AddComponent<CanvasScaler>();
        GameSceneUI ui = uiGo.AddComponent<GameSceneUI>();
        Transform t = uiGo.transform;
        uiGo.AddComponent<AudioSource>();
        ui.audioPlayer = uiGo.AddComponent<AudioPlayer>();

        ui.uiCommand = Make.ui("uiCommand", t).AddComponent<InputField>();
        Make.text("Placeholder", ui.uiCommand.transform, "命令");
        ui.uiSceneCurtain = Make.image("uiSceneCurtain", t);
        ui.uiSceneCurtain.color = new Color(0, 0, 0, 0);
        ui.uiGameSettingBtn = Make.button("uiGameSettingBtn", t, "设置");
        ui.uiGoodsPackBtn = Make.button("uiGoodsPackBtn", t, "背包");
        Button save = Make.button("uiSaveBtn", t, "保存退出");
        // The save callback walks up from the clicked button to GameSceneStage. EditorScene uses
        // the same uiSaveBtn key, but each Host builds only one of the two scenes.
        host.wired["uiSaveBtn"] = o => Make.up<GameSceneStage>(o).onSaveButtonClicked();

        // Both movers get a move offset of (0, 200, 0). The bottom mover is then placed at y -700.
        ui.uiSpeedUpMoverTop = mover("uiSpeedUpMoverTop", t, new Vector3(0, 200, 0));
        ui.uiSpeedUpMoverBottom = mover("uiSpeedUpMoverBottom", t, new Vector3(0, 200, 0));
        ui.uiSpeedUpMoverBottom.transform.localPosition = new Vector3(0, -700, 0);
        // FindChild picks out the SpeedUpHour and SpeedUpMinute buttons that mover() built inside
        // the top mover.
        ui.uiSpeedUpHourBtn = ui.uiSpeedUpMoverTop.transform.FindChild("SpeedUpHour").GetComponent<Button>();
        ui.uiSpeedUpMinuteBtn = ui.uiSpeedUpMoverTop.transform.FindChild("SpeedUpMinute").GetComponent<Button>();

        // The tips panel starts hidden at 380 by 200, and its text template is an asset.
        ui.uiTips = Make.panel("uiTips", t, false);
        Make.size(ui.uiTips, 380, 200);
        ui.uiTips.gameObject.AddComponent<Image>();
        UI_AdaptiveTextBox box = ui.uiTips.gameObject.AddComponent<UI_AdaptiveTextBox>();
        box.prefabText = Make.asset("TipsText", true).AddComponent<Text>();

        ui.uiBuffBtnGroup = Make.panel("uiBuffBtnGroup", t);
        ui.uiBuffBtnGrid = ui.uiBuffBtnGroup.gameObject.AddComponent<GridLayoutGroup>();
        // The task buff group starts inactive, with its grid and its unfold target inside it.
        ui.uiTaskBuffBtnGroup = Make.panel("uiTaskBuffBtnGroup", t, false);
        ui.uiTaskBuffBtnGrid = Make.grid("uiTaskBuffBtnGrid", ui.uiTaskBuffBtnGroup);
        ui.uiTaskBuffTarget = Make.panel("uiTaskBuffTarget", ui.uiTaskBuffBtnGroup);
        ui.uiTaskBuffTarget.gameObject.AddComponent<Image>();
        ui.uiTaskBuffUnfoldText = Make.text("uiTaskBuffUnfoldText", ui.uiTaskBuffTarget, "展开");

        ui.uiAge = Make.text("uiAge", t);
        ui.uiSeason = Make.text("uiSeason", t);
        ui.uiTime = Make.text("uiTime", t);
        ui.uiMoney = Make.text("uiMoney", t);
        ui.uiHomeSalary = Make.text("uiHomeSalary", t);
        // Survival and happiness run from 0 to 10000 and start full. The three stats run from 0 to
        // 1 and start at 0, each with a star grid that show prints as stars because its name ends
        // in Star.
        ui.uiSurvival = Make.slider("uiSurvival", t, 0, 10000, false, 10000);
        ui.uiSurvivalFillBar = Make.image("uiSurvivalFillBar", ui.uiSurvival.transform);
        ui.uiSurvivalFillBar.color = Color.green;
        ui.uiHappiness = Make.slider("uiHappiness", t, 0, 10000, false, 10000);
        ui.uiHappinessFillBar = Make.image("uiHappinessFillBar", ui.uiHappiness.transform);
        ui.uiHappinessFillBar.color = Color.cyan;
        ui.uiConstitution = Make.slider("uiConstitution", t, 0, 1, false, 0);
        ui.uiConstitutionFillBar = Make.image("uiConstitutionFillBar", ui.uiConstitution.transform);
        ui.uiConstitutionStar = Make.grid("uiConstitutionStar", t);
        ui.uiWisdom = Make.slider("uiWisdom", t, 0, 1, false, 0);
        ui.uiWisdomFillBar = Make.image("uiWisdomFillBar", ui.uiWisdom.transform);
        ui.uiWisdomStar = Make.grid("uiWisdomStar", t);
        ui.uiCharisma = Make.slider("uiCharisma", t, 0, 1, false, 0);
        ui.uiCharismaFillBar = Make.image("uiCharismaFillBar", ui.uiCharisma.transform);
        ui.uiCharismaStar = Make.grid("uiCharismaStar", t);

        ui.uiTextRoller = Make.ui("uiTextRoller", t).AddComponent<UI_AutoTextRoller>();
        // The text roller's line template is an asset, not a scene child.
        ui.uiTextRoller.prefabLine = Make.asset("RollerLine", true).AddComponent<Text>();
        stage.gameUI = ui;
    }

    static UI_Mover mover(string name, Transform parent, Vector3 offset)
    {
        // Each mover is a UI object holding its offset and two child buttons named SpeedUpHour and
        // SpeedUpMinute.
        GameObject go = Make.ui(name, parent);
        UI_Mover m = go.AddComponent<UI_Mover>();
        m.moveOffset = offset;
        Make.button("SpeedUpHour", go.transform, "时");
        Make.button("SpeedUpMinute", go.transform, "分");
        return m;
    }
}
