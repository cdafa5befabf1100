/*
 * A stage that runs under a SceneEditorEx parent. Each frame it checks Cancel before anything
 * else, so on that frame the player is neither moved nor stepped. Otherwise a left press that is
 * not over UI calls player.move, the player is updated, and the camera is put onto the player,
 * clamped by revisePosWithCamera. Leaving the stage sets the player idle.
 */
using UnityEngine;

/// <summary>
/// Plays the edited scene: a tap walks the player there and the camera follows; Cancel goes back
/// to editing.
/// </summary>
public class SceneTestStage : StageManager.Stage
{
    private SceneEditorEx m_sceneEditor;

    protected override bool _onInit()
    {
        // A false result here makes StageManager.init fail, which happens when the parent has no
        // SceneEditorEx.
        m_sceneEditor = transform.parent.GetComponent<SceneEditorEx>();
        return m_sceneEditor != null;
    }

    protected override void _onRelease() { }
    protected override void _onEnter() { }
    protected override void _onPause() { }
    protected override void _onResume() { }
    protected override void _onQuit() { }

    protected override void _onLeave()
    {
        m_sceneEditor.player.idle();
    }

    protected override void _onUpdate(float deltaTime)
    {
        if (Input.GetButtonDown("Cancel"))
        {
            m_sceneEditor.changeStage("SceneEditStageEx");
            return;
        }
        Player player = m_sceneEditor.player;
        if (Input.GetMouseButtonDown(0) && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            player.move();
        player.update(deltaTime);
        Camera.main.transform.position = m_sceneEditor.revisePosWithCamera(player.transform.position);
    }
}
