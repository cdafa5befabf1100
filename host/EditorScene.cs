// The scene editor's Unity scene, built in code: the editor with its stages and panels, the player,
// and the scenes it holds, made of part prefabs. Saving these scenes gives the game's .scene files.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the editor scene in code, partly through Make and MainScene, and registers the edit
/// stage's button callbacks on the host; build is its only public entry point.
/// </summary>
public static class EditorScene
{
    /// <summary>
    /// One scene to place: its object name, the id given to GameScene.sceneID, its horizontal
    /// offset in world units, its width, and whether scene() gives it the home furniture set.
    /// </summary>
    struct Layout
    {
        public string name;
        public int id;
        public float x;
        public float width;
        public bool home;
    }

    /// <summary>
    /// The scenes sit 100 units apart on x, so their parts never overlap. scene() treats id 1 as
    /// roads only, and uses the home flag to choose between the home layout and the shop layout.
    /// </summary>
    static readonly Layout[] Scenes =
    {
        new Layout { name = "Transition", id = 1, x = 0, width = 19.2f },
        new Layout { name = "Home1001", id = 1001, x = 100, width = 28.8f, home = true },
        new Layout { name = "Home1002", id = 1002, x = 200, width = 28.8f, home = true },
        new Layout { name = "Home1003", id = 1003, x = 300, width = 28.8f, home = true },
        new Layout { name = "Shop2001", id = 2001, x = 400, width = 19.2f },
    };

    /// <summary>
    /// Build order: the camera, the editor root with its touch manager, the scene manager and every
    /// scene in the table, the player, the paths viewer, then the edit and test stages. Everything
    /// except the camera hangs under the root.
    /// </summary>
    public static void build(Host host)
    {
        Camera cam = Make.obj("Main Camera").AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        // The orthographic size is half the view height, so the camera shows 10.8 units top to
        // bottom, the same height each GameScene is given.
        cam.orthographicSize = 5.4f;

        GameObject root = Make.obj("SceneEditor");
        SceneEditorEx editor = root.AddComponent<SceneEditorEx>();
        editor.touchEventManager = root.AddComponent<TouchEventManager>();

        GameObject sm = Make.obj("GameSceneManager", root.transform);
        sm.AddComponent<GameSceneManager>();
        foreach (Layout l in Scenes)
            scene(sm.transform, l);

        Player player = MainScene.character<Player>("Player", root.transform);
        player.partId = 1;
        player.actCanvas = Make.ui("ActCanvas", player.transform).AddComponent<Canvas>();
        editor.pathsViewer = Make.ui("PathsViewer", root.transform).AddComponent<PathsViewer>();
        editor.pathsViewer.uiText = Make.text("uiPathsText", editor.pathsViewer.transform);

        buildEditStage(host, root.transform);
        Make.obj("SceneTestStage", root.transform).AddComponent<SceneTestStage>();
    }

    static void scene(Transform parent, Layout l)
    {
        // Each scene object gets its LightManager before its GameScene, and all its parts are
        // placed around the scene's centre x.
        GameObject go = Make.obj(l.name, parent);
        go.AddComponent<LightManager>();
        GameScene gs = go.AddComponent<GameScene>();
        gs.sceneID = l.id;
        gs.offset = new Vector2(l.x, 0);
        gs.size = new Vector2(l.width, 10.8f);
        float x = l.x;
        // n numbers the part instances within one scene, so the names run Road_0, Road_1,
        // Gateway_2 and so on.
        int n = 0;
        part(go, "Road", x - 5, -3, ref n);
        part(go, "Road", x + 5, -3, ref n);
        // Id 1 keeps only its two roads: no gateway, no lamp and no light switches.
        if (l.id == 1)
            return;
        // The gateway sits 2 units inside the left edge. For Home1001 (x 100, width 28.8) that is
        // 100 - 14.4 + 2 = 87.6, and the lamp sits 1 unit inside the right edge, at 113.4.
        part(go, "Gateway", x - l.width * 0.5f + 2, -2, ref n).GetComponent<Gateway>().isRight = false;
        part(go, "Lamp", x + l.width * 0.5f - 1, -1, ref n);
        // Two switches on light group 1: one at hour 18 with turnOn set, and one at hour 6 that
        // leaves turnOn as constructed.
        LightManager.LightSwitch on = new LightManager.LightSwitch();
        on.groupId = 1;
        on.hour = 18;
        on.turnOn = true;
        LightManager.LightSwitch off = new LightManager.LightSwitch();
        off.groupId = 1;
        off.hour = 6;
        go.GetComponent<LightManager>().lightSwitches.Add(on);
        go.GetComponent<LightManager>().lightSwitches.Add(off);
        // Scenes that are not homes (in this table only Shop2001) get a counter and a trash can
        // and stop here.
        if (!l.home)
        {
            part(go, "Counter", x, -2, ref n);
            part(go, "TrashCan", x + 4, -2, ref n);
            return;
        }
        // The gate sits 0.5 units inside the left edge and leads to Shop2001. For Home1001 that is
        // 100 - 14.4 + 0.5 = 86.1.
        part(go, "Gate", x - l.width * 0.5f + 0.5f, -2, ref n).GetComponent<Gate>().targetScene = "Shop2001";
        part(go, "Door", x + 2, -2, ref n);
        part(go, "Bed", x - 8, -2, ref n);
        part(go, "Table", x - 5, -2, ref n);
        part(go, "Desk", x - 2, -2, ref n);
        part(go, "Bath", x + 5, -2, ref n);
        part(go, "TV", x + 8, -2, ref n);
        part(go, "Box", x + 10.5f, -2, ref n);
        part(go, "TrashCan", x + 12.5f, -2, ref n);
    }

    static GameObject part(GameObject scene, string prefab, float x, float y, ref int n)
    {
        // The prefab path is Prefabs.Parts plus the name, the same key Prefabs.registerParts
        // registers it under. The cast to GameObject assumes that registration exists.
        GameObject go = Object.Instantiate((GameObject)Resources.Load(Prefabs.Parts + prefab));
        // n++ puts the current count in the name, then advances it for the next part.
        go.name = prefab + "_" + n++;
        go.transform.position = new Vector3(x, y, 0);
        // worldPositionStays is true, so the world position set just above survives the
        // reparenting.
        go.transform.SetParent(scene.transform, true);
        return go;
    }

    static void buildEditStage(Host host, Transform root)
    {
        // The edit stage's UI hangs under EditUI. Each button's callback is stored in host.wired
        // under the button's object name, so these names must stay in step with the keys below.
        GameObject go = Make.obj("SceneEditStageEx", root);
        SceneEditStageEx stage = go.AddComponent<SceneEditStageEx>();
        Transform ui = Make.ui("EditUI", go.transform).transform;

        Button showPath = Make.button("uiShowPathBtn", ui, "路径");
        Make.button("uiTestBtn", ui, "测试");
        Make.button("uiSaveBtn", ui, "保存");
        Make.button("uiLoadBtn", ui, "读取");
        Make.button("uiCreateBtn", ui, "创建");
        stage.recycleBinButtonUI = Make.image("uiRecycleBin", ui);

        Transform saveLayer = Make.panel("SaveLayer", ui);
        // The save and load panels start inactive inside active layers. Host.find skips inactive
        // objects, so their buttons cannot be clicked until the stage activates the panel.
        stage.saveUI = Make.panel("SavePanel", saveLayer, false).gameObject;
        stage.sceneNameInputUI = Make.ui("uiSceneNameInput", stage.saveUI.transform).AddComponent<InputField>();
        Make.button("uiSaveOkBtn", stage.saveUI.transform, "确定");
        Make.button("uiSaveBackBtn", stage.saveUI.transform, "返回");

        Transform loadLayer = Make.panel("LoadLayer", ui);
        stage.loadUI = Make.panel("LoadPanel", loadLayer, false).gameObject;
        stage.sceneDataListUI = Make.ui("uiSceneList", stage.loadUI.transform).AddComponent<Dropdown>();
        Make.button("uiLoadOkBtn", stage.loadUI.transform, "确定");
        Make.button("uiLoadBackBtn", stage.loadUI.transform, "返回");

        // The create panel hangs directly on EditUI, with no layer, and also starts inactive.
        stage.createUI = Make.panel("CreatePanel", ui, false).gameObject;
        Make.button("uiCreateCloseBtn", stage.createUI.transform, "关闭");

        // The show-path callback passes the clicked object's own Button to the stage. The other
        // callbacks ignore the object.
        host.wired["uiShowPathBtn"] = o => stage.onShowPathButtonClicked(o.GetComponent<Button>());
        host.wired["uiTestBtn"] = o => stage.onTestButtonClicked();
        host.wired["uiSaveBtn"] = o => stage.onSaveButtonClicked();
        host.wired["uiSaveOkBtn"] = o => stage.onSaveOkButtonClicked();
        host.wired["uiSaveBackBtn"] = o => stage.onSaveBackButtonClicked();
        host.wired["uiLoadBtn"] = o => stage.onLoadButtonClicked();
        host.wired["uiLoadOkBtn"] = o => stage.onLoadOkButtonClicked();
        host.wired["uiLoadBackBtn"] = o => stage.onLoadBackButtonClicked();
        host.wired["uiCreateBtn"] = o => stage.onCreateButtonClicked();
        host.wired["uiCreateCloseBtn"] = o => stage.onCreateCloseButtonClicked();
        // The recycle bin's hover area runs from x 1760 to 1880 and y 40 to 160 in pointer
        // coordinates. Host.mouse calls onRecycleBinEnter when the pointer crosses into it and
        // onRecycleBinExit when it leaves.
        host.hover(1760, 40, 120, 120, stage.onRecycleBinEnter, stage.onRecycleBinExit);
    }
}
