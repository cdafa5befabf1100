using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// One place of the world: its parts are its child objects, its bounds are offset and size, its
/// entrance is its gateway. A .scene stream holds the header (name, sceneID, bounds, light
/// switches) and then every part.
/// </summary>
public class GameScene : MonoBehaviour
{
    /// <summary>
    /// Gateway action ids are actIdFlag + the target sceneID.
    /// </summary>
    public const int actIdFlag = 10000;

    public int sceneID;
    public Vector2 offset;
    public Vector2 size = new Vector2(19.2f, 10.8f);
    public Gateway gateway;
    public LightManager lightManager;

    private MainGame.TempData m_tempData;
    private string m_savedLights;

    public List<Part> parts
    {
        get { return new List<Part>(GetComponentsInChildren<Part>()); }
    }

    public void init()
    {
        lightManager = GetComponent<LightManager>();
        gateway = GetComponentInChildren<Gateway>();
        lightManager.init();
    }

    /// <summary>
    /// The goodsIndex-th goods (from 1) of the class, in part order.
    /// </summary>
    public Goods findGoods(int goodsClassId, int goodsIndex)
    {
        int n = 0;
        foreach (Part part in parts)
        {
            Goods g = part as Goods;
            if (g != null && !(g is ItemGoods) && g.classID == goodsClassId && ++n == goodsIndex)
                return g;
        }
        return null;
    }

    public void addAction(int goodsClassId, int goodsIndex, int id)
    {
        Goods g = findGoods(goodsClassId, goodsIndex);
        if (g != null)
            g.addAction(id);
    }

    public void removeAction(int goodsClassId, int goodsIndex, int id)
    {
        Goods g = findGoods(goodsClassId, goodsIndex);
        if (g != null)
            g.removeAction(id);
    }

    public void addTempCondition(int goodsClassId, int goodsIndex, int id)
    {
        Goods g = findGoods(goodsClassId, goodsIndex);
        if (g != null)
            g.addTempCondition(id);
    }

    public void removeTempCondition(int goodsClassId, int goodsIndex, int id)
    {
        Goods g = findGoods(goodsClassId, goodsIndex);
        if (g != null)
            g.removeTempCondition(id);
    }

    /// <summary>
    /// Puts a new item into the goods' pack.
    /// </summary>
    public ItemGoods createTempGoods(int goodsClassId, int goodsIndex, int itemId)
    {
        Goods g = findGoods(goodsClassId, goodsIndex);
        return g == null ? null : g.goodsPack.createItem(itemId);
    }

    public void destroyTempGoods(int goodsClassId, int goodsIndex, int itemId)
    {
        Goods g = findGoods(goodsClassId, goodsIndex);
        if (g == null)
            return;
        ItemGoods ig = g.goodsPack.itemList.Find(i => i.itemId == itemId);
        if (ig != null)
            g.goodsPack.destroyItem(ig, 0);
    }

    /// <summary>
    /// Lights start off; a loaded game then turns on the groups its save had on.
    /// </summary>
    public void onGameStart(bool isNewGame)
    {
        lightManager.onGameStart();
        if (!isNewGame)
            lightManager.powerOnLightData = m_savedLights;
    }

    public void update(float gameDeltaTime)
    {
        lightManager.onGameTimeUpdate(gameDeltaTime);
    }

    /// <summary>
    /// Items kept in the scene's goods go off with game time.
    /// </summary>
    public void updateItems(float gameDeltaTime)
    {
        foreach (Part part in parts)
        {
            Goods g = part as Goods;
            if (g == null)
                continue;
            foreach (ItemGoods ig in g.goodsPack.itemList)
                ig.onGameTimeUpdate(gameDeltaTime);
        }
    }

    /// <summary>
    /// New game: every goods back to how the scene file made it.
    /// </summary>
    public void resetData()
    {
        foreach (Part part in parts)
        {
            Goods g = part as Goods;
            if (g != null)
                g.resetData();
        }
    }

    #region save/load
    public void buildTempData(MainGame.TempData td)
    {
        m_tempData = td;
        foreach (Part part in parts)
        {
            if (part.tempDataType != null)
                td.datas[part.name] = Activator.CreateInstance(part.tempDataType);
        }
    }

    public void loadTempData(MainGame.TempData td)
    {
        m_tempData = td;
        foreach (Part part in parts)
        {
            Goods g = part as Goods;
            object data;
            if (g != null && td.datas.TryGetValue(part.name, out data) && data != null)
                g.loadTempData(data);
        }
    }

    /// <summary>
    /// Attributes only, on the Scene element MainGame opened; the parts' temp data is refreshed
    /// here, before MainGame writes it.
    /// </summary>
    public void xml_save(XmlTextWriter xWriter)
    {
        xWriter.WriteAttributeString("lights", lightManager.powerOnLightData);
        if (m_tempData == null)
            return;
        foreach (Part part in parts)
        {
            Goods g = part as Goods;
            object data;
            if (g != null && m_tempData.datas.TryGetValue(part.name, out data) && data != null)
                g.saveTempData(data);
        }
    }

    public void xml_load(XmlReader xReader)
    {
        m_savedLights = xReader.GetAttribute("lights");
    }

    /// <summary>
    /// Reads a .scene stream: the header, then each part, made by its partId. The characters in
    /// the stream are returned for the caller to place; they are not the scene's.
    /// </summary>
    public List<Character> loadData(BinaryReader reader)
    {
        List<Character> characters = new List<Character>();
        name = reader.ReadString();
        sceneID = reader.ReadInt32();
        offset = new Vector2(reader.ReadSingle(), reader.ReadSingle());
        size = new Vector2(reader.ReadSingle(), reader.ReadSingle());
        LightManager lm = GetComponent<LightManager>();
        lm.lightSwitches.Clear();
        int switchCount = reader.ReadInt32();
        for (int i = 0; i < switchCount; ++i)
        {
            LightManager.LightSwitch ls = new LightManager.LightSwitch();
            ls.groupId = reader.ReadInt32();
            ls.hour = reader.ReadInt32();
            ls.minute = reader.ReadInt32();
            ls.turnOn = reader.ReadBoolean();
            lm.lightSwitches.Add(ls);
        }
        int partCount = reader.ReadInt32();
        for (int i = 0; i < partCount; ++i)
        {
            int partId = reader.ReadInt32();
            Part part = PrefabFactory.instance.createPart(partId);
            if (part == null)
                throw new InvalidDataException("Unknown part id " + partId);
            string prefabName = part.name.Replace("(Clone)", string.Empty);
            part.transform.SetParent(transform, false);
            part.load(reader);
            part.name = prefabName + "_" + i;
            if (part is Character)
                characters.Add(part as Character);
        }
        return characters;
    }

    public void saveData(BinaryWriter writer, List<Part> list)
    {
        writer.Write(name);
        writer.Write(sceneID);
        writer.Write(offset.x); writer.Write(offset.y);
        writer.Write(size.x); writer.Write(size.y);
        LightManager lm = GetComponent<LightManager>();
        writer.Write(lm.lightSwitches.Count);
        foreach (LightManager.LightSwitch ls in lm.lightSwitches)
        {
            writer.Write(ls.groupId);
            writer.Write(ls.hour);
            writer.Write(ls.minute);
            writer.Write(ls.turnOn);
        }
        writer.Write(list.Count);
        foreach (Part part in list)
            part.save(writer);
    }
    #endregion
}
