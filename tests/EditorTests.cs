/*
 * The tests drive a TestGame in editor mode with text commands passed to g.run, such as click,
 * set, tap, drag, release, wait and cancel. They then check the log, the screen text and the state
 * of the SceneEditorEx singleton. Several tests first save the opening scene under another name,
 * such as Home1002 or Home1001, before loading or dragging, so each test depends on the order of
 * its steps. pixel and xy turn a world position into the 1920×1080 screen coordinates that the tap
 * and drag commands take. The round-trip test writes a real scene file and deletes it in finally,
 * so the file does not outlive the run.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditorTests
{
    /// <summary>
    /// The cast uses `as`, so this is null when the singleton is not a SceneEditorEx, and every
    /// member access below would then throw.
    /// </summary>
    static SceneEditorEx editor { get { return SceneEditor.instance as SceneEditorEx; } }

    static Vector3 pixel(Vector3 world)
    {
        // Viewport coordinates run from 0 to 1 across the camera view and are scaled to a fixed
        // 1920×1080 screen. The casts truncate toward zero, so viewport (0.5, 0.25) becomes (960,
        // 270, 0).
        Vector3 v = Camera.main.WorldToViewportPoint(world);
        return new Vector3((int)(v.x * 1920), (int)(v.y * 1080), 0);
    }

    /// <summary>
    /// Writes only x and y, so (960, 270, 0) becomes "960 270", the argument form that tap, drag
    /// and release take.
    /// </summary>
    static string xy(Vector3 p) { return p.x + " " + p.y; }

    [Fact]
    public void EditorStartsEditingTheFirstScene()
    {
        using (var g = new TestGame(editor: true))
        {
            Assert.True(g.logged("Load [14] parts."));
            // The editor opens on the Transition scene, and this checks that scene's own part
            // count, not the number of loaded part types.
            Assert.True(g.logged("Edit scene: Transition (2 parts)"));
            Assert.Equal("SceneEditStageEx", editor.currentStage.sName);
            Assert.Equal(5, editor.sceneManager.scenes.Count);
            Assert.Contains("<Road_0>", g.screen());
            Assert.DoesNotContain("uiPathsText", g.screen());
        }
    }

    [Fact]
    public void PartsOfASceneSwitchedToFollowTheDragAndTheBinRemovesAllButCharacters()
    {
        using (var g = new TestGame(editor: true))
        {
            g.run("click uiSaveBtn", "set uiSceneNameInput Home1002", "click uiSaveOkBtn");
            Part table = editor.parts.First(p => p.name == "Table_7");
            Vector3 from = pixel(table.transform.position);
            // The drag moves the part without a release, and the part's world position is checked
            // while it is still held.
            g.run("tap " + xy(from), "drag " + xy(from + new Vector3(100, 50, 0)));
            Assert.Equal(196f, table.transform.position.x, 2);
            Assert.Equal(-1.5f, table.transform.position.y, 2);
            // (1800, 100) is the drop point for the bin. After the wait, the destroyed table
            // compares equal to null through Unity's overloaded ==, even though the C# reference
            // is still set.
            g.run("drag 1800 100", "release 1800 100", "wait 0.1");
            Assert.True(table == null);
            Vector3 p = pixel(editor.player.transform.position);
            // The player goes through the same tap, drag and release onto the bin, but it must
            // survive.
            g.run("tap " + xy(p), "drag 1800 100", "release 1800 100", "wait 0.1");
            Assert.True(editor.player != null);
            Assert.Equal(13, editor.parts.Count);
        }
    }

    [Fact]
    public void LoadingAHeldSceneReplacesIt()
    {
        using (var g = new TestGame(editor: true))
        {
            g.run("click uiLoadBtn");
            int idx = g.host.find("uiSceneList").GetComponent<Dropdown>().options.FindIndex(o => o.text == "Home1002");
            g.run("set uiSceneList " + idx, "click uiLoadOkBtn", "wait 0.1");
            // The editor started with 5 scenes. Loading Home1002, which is already held, leaves 4,
            // so the loaded copy replaces the held one instead of being added beside it.
            Assert.Equal(4, editor.sceneManager.scenes.Count);
            // Searches every Part in the scene, not just editor.parts, so a stale copy of the
            // table left by the replaced scene would make the count fail.
            Assert.Single(Object.FindObjectsOfType<Part>(), p => p.name == "Table_7" && p.transform.position.x > 150 && p.transform.position.x < 250);
            Part table = editor.parts.First(p => p.name == "Table_7");
            Vector3 from = pixel(table.transform.position);
            // A purely horizontal drag of 100 pixels lands the table at the same x, 196, as in the
            // previous test.
            g.run("tap " + xy(from), "drag " + xy(from + new Vector3(100, 0, 0)), "release " + xy(from + new Vector3(100, 0, 0)));
            Assert.Equal(196f, table.transform.position.x, 2);
        }
    }

    [Fact]
    public void SceneFilesRoundTripEveryPartType()
    {
        string file = DataPathManager.sceneData + "ZRoundTrip.scene";
        try
        {
            using (var g = new TestGame(editor: true))
            {
                g.run("click uiSaveBtn", "set uiSceneNameInput Home1001", "click uiSaveOkBtn");
                // Records partId@position in list order, so the comparison after loading also
                // checks that parts come back in the same order.
                var saved = editor.parts.Select(p => p.partId + "@" + p.transform.position).ToList();
                editor.sceneManager.findSceneByObjName("Home1001").GetComponentInChildren<Gateway>().isRight = true;
                Gate gate = editor.parts.OfType<Gate>().First();
                gate.gateID = 7;
                gate.targetGateID = 9;
                g.run("click uiSaveBtn", "set uiSceneNameInput ZRoundTrip", "click uiSaveOkBtn");
                Assert.True(File.Exists(file));

                // Saves under another name and opens the load dialog, so the later load of
                // ZRoundTrip has to come from the file.
                g.run("click uiSaveBtn", "set uiSceneNameInput Transition", "click uiSaveOkBtn", "click uiLoadBtn");
                Dropdown list = g.host.find("uiSceneList").GetComponent<Dropdown>();
                int idx = list.options.FindIndex(o => o.text == "ZRoundTrip");
                g.run("set uiSceneList " + idx, "click uiLoadOkBtn");
                Assert.Equal("ZRoundTrip", editor.sceneName);
                Assert.Equal(saved, editor.parts.Select(p => p.partId + "@" + p.transform.position).ToList());
                Assert.True(editor.parts.OfType<Gateway>().First().isRight);
                Gate loaded = editor.parts.OfType<Gate>().First();
                Assert.Equal(7, loaded.gateID);
                // targetScene is checked here although the test never sets it.
                Assert.Equal("Shop2001", loaded.targetScene);
                Assert.Equal(9, loaded.targetGateID);
                Assert.Contains(editor.parts, p => p is MainGameParts.Door);
                Assert.Single(editor.parts.OfType<Player>());
            }
        }
        finally
        {
            // File.Delete does not throw when the file is absent, so cleanup also runs if the test
            // fails before the save.
            File.Delete(file);
        }
    }

    [Fact]
    public void LoadingWithNoFileListedDoesNothing()
    {
        using (var g = new TestGame(editor: true))
        {
            g.run("click uiLoadBtn");
            Assert.Contains("[Text] 确定", g.screen());
            // With the options cleared, the OK button has nothing to load. The next checks confirm
            // that no load is logged and the part count stays at 3.
            g.host.find("uiSceneList").GetComponent<Dropdown>().ClearOptions();
            g.run("click uiLoadOkBtn");
            Assert.False(g.logged("Load scene:"));
            Assert.Equal(3, editor.parts.Count);
            // The dialog's confirm text leaving the screen shows that the back button closed the
            // load panel.
            g.run("click uiLoadBackBtn");
            Assert.DoesNotContain("[Text] 确定", g.screen());
        }
    }

    [Fact]
    public void PathsPanelsPanningAndDoubleTap()
    {
        using (var g = new TestGame(editor: true))
        {
            g.run("click uiSaveBtn", "set uiSceneNameInput Home1002", "click uiSaveOkBtn");
            Image btn = g.host.find("uiShowPathBtn").GetComponent<Image>();
            g.run("click uiShowPathBtn");
            // While the panel is shown, the button is white. After the second click it turns red
            // and the panel text is gone.
            Assert.Contains("[uiPathsText] 3 nodes, 2 paths", g.screen());
            Assert.Equal(Color.white, btn.color);
            g.run("click uiShowPathBtn");
            Assert.DoesNotContain("uiPathsText", g.screen());
            Assert.Equal(Color.red, btn.color);

            g.run("click uiCreateBtn");
            Assert.Contains("[Text] 关闭", g.screen());
            g.run("click uiCreateCloseBtn");
            Assert.DoesNotContain("[Text] 关闭", g.screen());

            Vector3 cam = Camera.main.transform.position;
            // A 300-pixel drag to the left moves the camera 3 units to the right, so panning runs
            // opposite to the finger.
            g.run("tap 1000 900", "drag 700 900", "release 700 900");
            Assert.Equal(cam.x + 3, Camera.main.transform.position.x, 2);
            // The half-second waits keep this drag from joining the previous one. The expected x
            // works out to 195.2.
            g.run("wait 0.5", "tap 100 900", "drag 1900 900", "release 1900 900", "wait 0.5");
            Assert.Equal(200f - 14.4f + 9.6f, Camera.main.transform.position.x, 2);
            // Two taps 0.1 s apart form a double tap, which is expected to put the camera back at
            // x = 200.
            g.run("tap 960 900", "release 960 900", "wait 0.1", "tap 960 900", "release 960 900", "wait 0.5");
            Assert.Equal(200f, Camera.main.transform.position.x, 2);
        }
    }

    [Fact]
    public void TestStagePlaysTheSceneUntilCancel()
    {
        using (var g = new TestGame(editor: true))
        {
            Vector3 start = editor.player.transform.position;
            g.run("click uiTestBtn");
            Assert.Equal("SceneTestStage", editor.currentStage.sName);
            // A tap right of centre walks the player for 2 s, and the check allows 1 decimal of
            // slack on a move of +3.
            g.run("tap 1260 340", "release 1260 340", "wait 2");
            Assert.Equal(start.x + 3, editor.player.transform.position.x, 1);
            g.run("tap 460 340", "release 460 340", "wait 2");
            Assert.True(editor.player.transform.position.x < start.x);
            // The checks on the player's position show that play ran. The absence of any
            // "Exception" in the log confirms the test stage raised none.
            Assert.False(g.logged("Exception"));
            g.run("cancel");
            Assert.Equal("SceneEditStageEx", editor.currentStage.sName);
        }
    }
}
