/*
 * Handles stage switching. init collects the Stage components on direct children, in child order.
 * changeStage swaps the active stage by name. update passes each tick to the manager and then to
 * the current stage. Only the current stage's object is kept active. Until init succeeds,
 * m_currentStage stays null and update does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs one of its child stages at a time. init runs the manager's own _onInit first, then
/// initialises every stage while its object is active, leaves only the first stage's object
/// active and enters it.
/// </summary>
public abstract class StageManager : MonoBehaviour
{
    public abstract class Stage : MonoBehaviour
    {
        /// <summary>
        /// changeStage matches against this name, so a subclass that overrides it must be looked up
        /// by the new name.
        /// </summary>
        public virtual string sName { get { return GetType().Name; } }

        protected abstract bool _onInit();
        protected abstract void _onRelease();
        protected abstract void _onEnter();
        protected abstract void _onLeave();
        protected abstract void _onUpdate(float deltaTime);
        protected abstract void _onPause();
        protected abstract void _onResume();
        protected abstract void _onQuit();

        public bool init() { return _onInit(); }
        public void enter() { _onEnter(); }
        public void leave() { _onLeave(); }
        public void update(float deltaTime) { _onUpdate(deltaTime); }
    }

    protected Stage m_currentStage;
    private List<Stage> m_stages = new List<Stage>();

    public abstract string sName { get; }

    public Stage currentStage { get { return m_currentStage; } }

    protected abstract bool _onInit();
    protected abstract void _onRelease();
    protected abstract void _onUpdate(float deltaTime);
    protected abstract void _onPause();
    protected abstract void _onResume();
    protected abstract void _onQuit();

    public bool init()
    {
        if (!_onInit())
            return false;

        m_stages.Clear();
        foreach (Transform child in transform)
        {
            Stage stage = child.GetComponent<Stage>();
            if (stage == null)
                continue;
            // The object is activated before init so that the stage is live while it sets up. If
            // one stage fails, init returns at once: the stages checked so far stay active and
            // m_currentStage is left unchanged.
            child.gameObject.SetActive(true);
            if (!stage.init())
                return false;
            m_stages.Add(stage);
        }
        foreach (Stage stage in m_stages)
            stage.gameObject.SetActive(false);
        // With no Stage children init fails and m_currentStage keeps its old value, which is null
        // on a first call.
        if (m_stages.Count == 0)
            return false;

        m_currentStage = m_stages[0];
        m_currentStage.gameObject.SetActive(true);
        m_currentStage.enter();
        return true;
    }

    public void update(float deltaTime)
    {
        if (m_currentStage == null)
            return;
        _onUpdate(deltaTime);
        // The manager's update may change the stage; the stage that is current now is updated.
        m_currentStage.update(deltaTime);
    }

    public bool changeStage(string stageName)
    {
        // If two stages share a name, the first in child order wins. Changing to the current stage
        // makes it leave and then enter again.
        Stage next = m_stages.Find(s => s.sName == stageName);
        if (next == null)
        {
            Debug.LogError("Not found stage! :" + stageName);
            return false;
        }
        if (m_currentStage != null)
        {
            m_currentStage.leave();
            m_currentStage.gameObject.SetActive(false);
        }
        m_currentStage = next;
        m_currentStage.gameObject.SetActive(true);
        m_currentStage.enter();
        return true;
    }
}
