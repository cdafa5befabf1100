/*
 * Runs the player and the npcs found among this object's children at init. Ticks in real time and
 * game time are passed on to each of them. On a new game it puts npcs in their home scenes, and it
 * keeps each npc's active state matched to the current scene. Visibility is recomputed after
 * setActive, game start, a scene change and each npc scene move reported by the registered
 * callback, so init must run first because these use m_world and m_player.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the player and the npcs (its Npc children). An npc is shown only while it is in the
/// current scene, and an npc that leaves a scene arrives at once in the target scene.
/// </summary>
public class GameCharacterManager : MonoBehaviour
{
    public List<Npc> npcList = new List<Npc>();
    public Dictionary<int, Npc> npcDict = new Dictionary<int, Npc>();

    private GameWorldManager m_world;
    private Player m_player;
    private bool m_active;

    public void init(GameWorldManager world, Player player)
    {
        m_world = world;
        m_player = player;
        m_player.init();
        npcList.Clear();
        npcDict.Clear();
        foreach (Transform child in transform)
        {
            Npc npc = child.GetComponent<Npc>();
            if (npc == null)
                continue;
            npc.init();
            npc.registerLeaveSceneEvent(_onNpcLeaveScene);
            npcList.Add(npc);
            // Keyed by cId: if a later child has the same cId it replaces the earlier one here,
            // while both stay in npcList.
            npcDict[npc.cId] = npc;
        }
    }

    public Npc findNpc(int id)
    {
        Npc npc;
        return npcDict.TryGetValue(id, out npc) ? npc : null;
    }

    public void setActive(bool active)
    {
        m_active = active;
        m_player.gameObject.SetActive(active);
        _updateNpcVisible();
    }

    public void update(float realDeltaTime)
    {
        m_player.update(realDeltaTime);
        foreach (Npc npc in npcList)
            npc.update(realDeltaTime);
    }

    public void onGameTimeUpdate(float gameDeltaTime)
    {
        m_player.onGameTimeUpdate(gameDeltaTime);
        foreach (ItemGoods ig in m_player.goodsPack.itemList)
            ig.onGameTimeUpdate(gameDeltaTime);
        // ToArray loops over a copy, so changes to npcList during an npc's update do not break the
        // enumeration.
        foreach (Npc npc in npcList.ToArray())
            npc.onGameTimeUpdate(gameDeltaTime);
    }

    /// <summary>
    /// A new game puts every npc at home.
    /// </summary>
    public void onGameStart(bool isNewGame)
    {
        if (isNewGame)
        {
            foreach (Npc npc in npcList)
                npc.setLocatedScene(m_world.sceneManager.findScene(GameSceneManager.SceneType.Home, npc));
        }
        _updateNpcVisible();
    }

    public void onGameEnded()
    {
        foreach (Npc npc in npcList)
            npc.onLeaveGameSceneStage();
    }

    public void onGameSceneChanged(GameScene scene)
    {
        m_player.onLocatedSceneChanged(scene);
        _updateNpcVisible();
    }

    private void _onNpcLeaveScene(Character c, GameScene target)
    {
        (c as Npc).setLocatedScene(target);
        _updateNpcVisible();
    }

    private void _updateNpcVisible()
    {
        GameScene current = m_world.sceneManager.currentScene;
        foreach (Npc npc in npcList)
            npc.gameObject.SetActive(m_active && current != null && npc.locatedScene == current);
    }
}
