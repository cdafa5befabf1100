/*
 * The editing stage of a scene editor: it finds SceneEditorEx on its parent and, while active,
 * registers screen and per-part touch handlers. These pan the camera, drag parts and delete parts
 * dropped on the recycle bin. Handlers are registered in _onEnter and released in _onLeave, and
 * the save and load buttons call that pair around renaming or replacing the scene, so the handlers
 * end up on the parts present afterwards. Button callbacks show and hide the save, load and create
 * panels and reorder them among their siblings, and each update calls updateMapData.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// 场景编辑器关卡拓展
/// </summary>
public class SceneEditStageEx : StageManager.Stage
{
    public GameObject saveUI;
    public GameObject loadUI;
    public GameObject createUI;
    public Dropdown sceneDataListUI;                    //Load下拉列表
    public InputField sceneNameInputUI;                //Save输入框
    public Image recycleBinButtonUI;
    private SceneEditorEx m_sceneEditor;                     //场景编辑器
    private bool m_isPartTouched;                       //物件被触摸组件
    private Vector2 m_partTouchOffset;
    /// <summary>
    /// Set and cleared by the recycle bin enter and exit callbacks, and read when a part is
    /// released.
    /// </summary>
    private bool m_isRecycleBinEntered;
    private bool m_isScreenTouched;
    /// <summary>
    /// Where the current screen touch began; drags measure from this point.
    /// </summary>
    private Vector3 m_screenTouchDownPos;
    private float m_lastTouchTime;
    protected override bool _onInit()
    {
        // The stage must sit under a SceneEditorEx; returning false here fails init.
        m_sceneEditor = transform.parent.GetComponent<SceneEditorEx>();
        if (m_sceneEditor == null)
        {
            Debug.LogError("Not found SceneEditor! :in " + sName);
            return false;
        }
        // The paths viewer starts hidden.
        m_sceneEditor.pathsViewer.gameObject.SetActive(false);
        return true;
    }

    protected override void _onRelease()
    {
    }

    protected override void _onEnter()
    {
        m_lastTouchTime = 0f;
        m_sceneEditor.touchEventManager.registerScreenTouchEvent(_onScreenTouchDown, _onScreenTouchUp, _onScreenTouchDrag, _onScreenDoubleTouched);
        foreach (var part in m_sceneEditor.parts)
        {
            part.registerTouchEventDown(_onPartTouchDown);
            part.registerTouchEventUp(_onPartTouchUp);
            part.registerTouchEventDrag(_onPartTouchDrag);
        }
    }

    protected override void _onLeave()
    {
        m_sceneEditor.touchEventManager.releaseScreenTouchEvent(_onScreenTouchDown, _onScreenTouchUp, _onScreenTouchDrag, _onScreenDoubleTouched);
        foreach (var part in m_sceneEditor.parts)
        {
            part.releaseTouchEventDown(_onPartTouchDown);
            part.releaseTouchEventUp(_onPartTouchUp);
            part.releaseTouchEventDrag(_onPartTouchDrag);
        }
        m_sceneEditor.pathsViewer.gameObject.SetActive(false);
    }

    protected override void _onUpdate(float deltaTime)
    {
        m_sceneEditor.updateMapData();
    }

    protected override void _onPause()
    {
    }

    protected override void _onResume()
    {
    }

    protected override void _onQuit()
    {
    }

    #region 按钮响应函数

    public void onShowPathButtonClicked(Button btn)
    {
        // The button shows red while paths are hidden and white while they are shown.
        if (m_sceneEditor.pathsViewer.isActiveAndEnabled)
        {
            btn.image.color = Color.red;
            m_sceneEditor.pathsViewer.gameObject.SetActive(false);
        }
        else
        {
            btn.image.color = Color.white;
            m_sceneEditor.pathsViewer.gameObject.SetActive(true);
        }
    }

    public void onTestButtonClicked()
    {
        m_sceneEditor.changeStage("SceneTestStage");
    }

    public void onSaveButtonClicked()
    {
        saveUI.transform.parent.SetSiblingIndex(-1);
        saveUI.SetActive(true);
        sceneNameInputUI.text = m_sceneEditor.sceneName;
    }

    public void onSaveBackButtonClicked()
    {
        saveUI.transform.parent.SetSiblingIndex(1);
        saveUI.SetActive(false);
        sceneNameInputUI.text = string.Empty;
    }

    public void onSaveOkButtonClicked()
    {
        saveUI.transform.parent.SetSiblingIndex(1);
        _onLeave();
        // The name is changed between _onLeave and _onEnter, so handlers are released and
        // registered again around the change.
        m_sceneEditor.sceneName = sceneNameInputUI.text;
        _onEnter();
        m_sceneEditor.saveData( DataPathManager.sceneData);
        saveUI.SetActive(false);
    }

    public void onLoadButtonClicked()
    {
        loadUI.transform.parent.SetSiblingIndex(-1);
        sceneDataListUI.ClearOptions();
        loadUI.SetActive(true);
        // Lists the .scene files in the scene data folder without their extension, e.g.
        // "town.scene" becomes the option "town".
        var dirs = new DirectoryInfo(DataPathManager.sceneData);
        var scenes = new List<string>();
        foreach (var file in dirs.GetFiles())
        {
            if (file.Extension == ".scene")
            {
                var name = file.Name.Substring(0, file.Name.LastIndexOf('.'));
                scenes.Add(name);
            }
        }
        if (scenes.Count > 0)
        {
            sceneDataListUI.AddOptions(scenes);

        }
    }

    public void onLoadBackButtonClicked()
    {
        loadUI.transform.parent.SetSiblingIndex(1);
        loadUI.SetActive(false);
    }

    public void onLoadOkButtonClicked()
    {
        // With no options there is nothing to load.
        if (sceneDataListUI.options.Count == 0) return;
        // Handlers come off the old parts before clearData; the _onEnter at the end registers them
        // on the loaded parts.
        _onLeave();
        m_sceneEditor.clearData();
        m_sceneEditor.loadData(DataPathManager.sceneData, sceneDataListUI.options[sceneDataListUI.value].text);
        loadUI.transform.parent.SetSiblingIndex(1);
        loadUI.SetActive(false);
        _onEnter();
    }

    public void onCreateButtonClicked()
    {
        createUI.transform.SetSiblingIndex(-1);
        createUI.SetActive(true);
    }

    public void onCreateCloseButtonClicked()
    {
        createUI.transform.SetSiblingIndex(1);
        createUI.SetActive(false);
    }
    #endregion

    #region 状态监听函数
    public void onRecycleBinEnter()
    {
        Vector3 scale = new Vector3(1.2f,1.2f,1);
        recycleBinButtonUI.transform.localScale = scale;
        m_isRecycleBinEntered = true;
    }

    public void onRecycleBinExit()
    {
        Vector3 scale = new Vector3(1.0f,1.0f,1);
        recycleBinButtonUI.transform.localScale = scale;
        m_isRecycleBinEntered = false;
    }

    #endregion
    #region touch事件

    private void _onScreenTouchDrag(Vector3 touchPos)
    {
        // The offset from the touch-down point is taken off the camera's current position, then
        // revisePosWithCamera adjusts the result.
        Vector3 delta = touchPos - m_screenTouchDownPos;
        Vector3 camPos = Camera.main.transform.position;
        camPos.x -= delta.x;
        camPos.y -= delta.y;
        Camera.main.transform.position = m_sceneEditor.revisePosWithCamera(camPos);
    }

    private void _onScreenTouchDown(Vector3 touchPos)
    {
        m_screenTouchDownPos = touchPos;
    }

    private void _onScreenTouchUp(Vector3 touchPos)
    {
    }

    private void _onScreenDoubleTouched(Vector3 touchPos)
    {
        // A double tap moves the camera to the player's position as adjusted by
        // revisePosWithCamera, with 0.2 as the second argument.
        m_sceneEditor.moveCamera(m_sceneEditor.revisePosWithCamera(m_sceneEditor.player.transform.position), 0.2f);
    }

    private void _onPartTouchDown(Part part, Vector3 touchPos)
    {
        m_isPartTouched = true;
        // Keeps the grab point so the part does not jump to the touch position when dragging
        // starts.
        m_partTouchOffset = part.transform.position - touchPos;
    }

    private void _onPartTouchUp(Part part, Vector3 touchPos)
    {
        m_partTouchOffset = Vector2.zero;
        m_isPartTouched = false;
        // Character parts are never deleted; any other part dropped on the recycle bin has its
        // handlers released first and is then removed from the editor.
        if(m_isRecycleBinEntered && part.type != Part.Type.CHARACTER)
        {
            part.releaseTouchEventDown( _onPartTouchDown);
            part.releaseTouchEventUp(_onPartTouchUp);
            part.releaseTouchEventDrag(_onPartTouchDrag);
            m_sceneEditor.removePart(part);
        }
    }

    private void _onPartTouchDrag(Part part, Vector3 touchPos)
    {
        // The part follows the touch, shifted by the offset saved at touch-down.
        part.transform.position = touchPos + (Vector3)m_partTouchOffset;
    }
    #endregion

}
