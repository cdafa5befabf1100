// The prefabs the game loads from Resources, built in code as Unity's asset
// files would hold them. Art is a blank Sprite.
using System.Collections.Generic;
using GameAvatar;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Prefabs
{
    /// <summary>
    /// The Resources path prefix for parts, shared with EditorScene.part.
    /// </summary>
    public const string Parts = "Prefabs/Parts/";

    public static void register(Host host)
    {
        // Parts, UI, modules and elements are registered, then the sprites. Face paths join an id,
        // an age digit and a side digit: "101", 0 and 1 give face_10101, for eight faces in all.
        registerParts();
        registerUI();
        registerModules(host);
        registerElements();
        foreach (string id in new[] { "101", "202" })
            for (int age = 0; age < 2; ++age)
                for (int side = 0; side < 2; ++side)
                    spriteAsset("Prefabs/Sprites/Face/face_" + id + age + side);
        foreach (string name in new[] { "wallet", "homework", "rain", "newyear" })
            spriteAsset("Prefabs/Sprites/Event/" + name);
    }

    static void spriteAsset(string path)
    {
        GameObject go = Make.asset("Sprite");
        // Each sprite is named after the last path segment, so "Prefabs/Sprites/Event/rain" gives
        // "rain", the name Host.show prints.
        go.AddComponent<SpriteRenderer>().sprite = new Sprite { name = path.Substring(path.LastIndexOf('/') + 1) };
        EngineHost.RegisterPrefab(path, go);
    }

    #region parts
    static T part<T>(string name, int partId, float w, float h) where T : Part
    {
        // Each part gets a collider of w by h, a SpriteRenderer with no sprite set, and the T
        // component with its partId, and is registered under Parts plus its name.
        GameObject go = Make.asset(name);
        EngineHost.SetColliderSize(go.AddComponent<BoxCollider2D>(), new Vector2(w, h));
        go.AddComponent<SpriteRenderer>();
        T p = go.AddComponent<T>();
        p.partId = partId;
        EngineHost.RegisterPrefab(Parts + name, go);
        return p;
    }

    /// <summary>
    /// Goods with one place for a user, or none when they offer no action.
    /// </summary>
    static Goods goods(string name, int id, string label, params int[] actions)
    {
        // Goods are 2 by 1, and their classID equals their part id.
        Goods g = part<Goods>(name, id, 2, 1);
        g.classID = id;
        g.partName = label;
        g.actionIds.AddRange(actions);
        if (actions.Length > 0)
            g.userPlaceList.Add(new UserPlace());
        return g;
    }

    static void store(Goods g, int actionId, string ui, string packName, int max, float fresh, int[] classes, int[] items)
    {
        // The store action links an action id to a store UI prefab name, one of those registered
        // in registerModules. The pack settings and item ids are applied as given, duplicates
        // included.
        Goods.StoreAction sa = new Goods.StoreAction();
        sa.actionId = actionId;
        sa.uiPrefab = ui;
        g.storeActions.Add(sa);
        g.goodsPack.packName = packName;
        g.goodsPack.maxStoreCount = max;
        g.goodsPack.freshKeepingRate = fresh;
        g.goodsPack.classList.AddRange(classes);
        g.packItemIds.AddRange(items);
    }

    static void registerParts()
    {
        part<Road>("Road", 1000, 10, 0.2f);
        part<MainGameParts.Door>("Door", 3000, 1, 2);
        // A gate's targetScene defaults to empty. EditorScene sets it on each placed gate.
        part<Gate>("Gate", -10, 1, 2).targetScene = string.Empty;
        // The gateway is 1.5 by 3 with four action ids, and has no user place.
        Gateway gw = part<Gateway>("Gateway", -1, 1.5f, 3);
        gw.classID = 9000;
        gw.partName = "大门";
        gw.actionIds.AddRange(new[] { 11001, 11002, 11003, 12001 });
        // The player is also registered as a part, with id 1.
        part<Player>("Player", 1, 1, 2);

        goods("Bed", 2010, "床", 1001);
        goods("Table", 2020, "餐桌", 1010);
        goods("Desk", 2030, "书桌", 1020, 1021);
        goods("Bath", 2040, "浴缸", 1030);
        goods("TV", 2050, "电视", 1040).userPackActionEnabled = true;
        // The counter uses action 2, holds 16 items with freshness rate 1, classes 1 to 3, and
        // items 1, 1, 2, 3. The box holds 8 with rate 0.5, and the trash can holds 4.
        store(goods("Counter", 2100, "小卖部", 2), 2, "GameStoreSellBuy", "小卖部", 16, 1, new[] { 1, 2, 3 }, new[] { 1, 1, 2, 3 });
        store(goods("Box", 2110, "储物箱", 1050), 1050, "GameStoreStorage", "储物箱", 8, 0.5f, new int[0], new int[0]);
        store(goods("TrashCan", 2120, "垃圾桶", 1060), 1060, "GameStoreTrash", "垃圾桶", 4, 1, new int[0], new int[0]);

        // The lamp has no actions, so no user place. Its child light is in group 1, the group
        // EditorScene's light switches address.
        Goods lamp = goods("Lamp", 2200, "路灯");
        LightController lc = Make.obj("LampLight", lamp.transform).AddComponent<LightController>();
        lc.gameLight = lc.gameObject.AddComponent<Light>();
        lc.groupId = 1;
        lc.lightValue = 0.8f;
    }
    #endregion

    #region ui
    static void registerUI()
    {
        // Star and Star1 are plain Image prefabs under Prefabs/UI.
        foreach (string star in new[] { "Star", "Star1" })
        {
            GameObject go = Make.asset(star, true);
            go.AddComponent<Image>();
            EngineHost.RegisterPrefab("Prefabs/UI/" + star, go);
        }

        // ActIcon is an image button with Text, ItemName and PackName texts and a Stars grid.
        GameObject icon = Make.asset("ActIcon", true);
        icon.AddComponent<Image>();
        icon.AddComponent<Button>();
        Make.text("Text", icon.transform);
        Make.text("ItemName", icon.transform);
        Make.text("PackName", icon.transform);
        Make.grid("Stars", icon.transform);
        EngineHost.RegisterPrefab("Prefabs/UI/ActIcon", icon);

        // The guide prefab is a mover frame with a book inside it. The frame's offset is 1080 on
        // y.
        GameObject guide = Make.asset("GameGuide", true);
        GameGuideUI gui = guide.AddComponent<GameGuideUI>();
        guide.AddComponent<AudioSource>();
        gui.audioPlayer = guide.AddComponent<AudioPlayer>();
        gui.uiGuideFrame = Make.ui("GuideFrame", guide.transform).AddComponent<UI_Mover>();
        gui.uiGuideFrame.moveOffset = new Vector3(0, 1080, 0);
        gui.uiBook = Make.ui("Book", gui.uiGuideFrame.transform).AddComponent<UI_Book>();
        string[] pages = { "点击物品来使用它, 点击地面走过去.", "按住加速按钮让时间过得更快.", "照顾好自己, 好好长大!" };
        // The three pages become texts named Page1 to Page3, added to the book's page list in
        // order.
        for (int i = 0; i < pages.Length; ++i)
            gui.uiBook.pages.Add(Make.text("Page" + (i + 1), gui.uiBook.transform, pages[i]).gameObject);
        gui.uiBook.uiBtnNextPage = Make.button("uiBtnNextPage", gui.uiBook.transform, "下一页");
        EngineHost.RegisterPrefab("Prefabs/UI/GameGuide", guide);
    }
    #endregion

    #region modules
    static void registerModules(Host host)
    {
        // The settings module. The music and sound sliders run from 0 to 10 in whole steps and
        // start at 7. Both zoom sliders run from 0.5 to 2 and start at 1.
        GameObject go = Make.asset("GameSetting", true);
        go.AddComponent<CanvasScaler>();
        GameSetting gs = go.AddComponent<GameSetting>();
        Transform t = go.transform;
        Make.text("Title", t, "设置");
        gs.uiTextVersion = Make.text("uiTextVersion", t);
        gs.uiSliderBgm = Make.slider("uiSliderBgm", t, 0, 10, true, 7);
        gs.uiTextBgm = Make.text("uiTextBgm", t);
        gs.uiSliderSoundEffect = Make.slider("uiSliderSoundEffect", t, 0, 10, true, 7);
        gs.uiTextSoundEffect = Make.text("uiTextSoundEffect", t);
        gs.uiSliderUIZoom = Make.slider("uiSliderUIZoom", t, 0.5f, 2f, false, 1);
        gs.uiTextUIZoom = Make.text("uiTextUIZoom", t);
        gs.uiSliderHorizonZoom = Make.slider("uiSliderHorizonZoom", t, 0.5f, 2f, false, 1);
        gs.uiTextHorizonZoom = Make.text("uiTextHorizonZoom", t);
        gs.uiToggleSpeedUpBottom = Make.toggle("uiToggleSpeedUpBottom", t, false);
        gs.uiToggleGameGuide = Make.toggle("uiToggleGameGuide", t, true);
        Make.button("uiReviewGuideBtn", t, "回顾指引");
        Make.button("uiBackBtn", t, "返回");
        Make.button("uiExitBtn", t, "退出游戏");
        EngineHost.RegisterPrefab("Prefabs/Modules/GameSetting", go);
        // The listeners drop the new value and call each handler with no argument. Host.set
        // changes these controls, which raises them.
        gs.uiSliderBgm.onValueChanged.AddListener(v => gs.onBgmChanged());
        gs.uiSliderSoundEffect.onValueChanged.AddListener(v => gs.onSoundEffectChanged());
        gs.uiSliderUIZoom.onValueChanged.AddListener(v => gs.onUIZoomChanged());
        gs.uiSliderHorizonZoom.onValueChanged.AddListener(v => gs.onHorizonZoomChanged());
        gs.uiToggleSpeedUpBottom.onValueChanged.AddListener(v => gs.onSpeedUpBottomChanged());
        gs.uiToggleGameGuide.onValueChanged.AddListener(v => gs.onGameGuideChanged());
        // The callbacks walk up from the clicked button to GameSetting, so they reach whichever
        // instance of the prefab holds the button.
        host.wired["uiReviewGuideBtn"] = o => Make.up<GameSetting>(o).onReviewGameGuide();
        host.wired["uiBackBtn"] = o => Make.up<GameSetting>(o).onBackButtonClicked();
        host.wired["uiExitBtn"] = o => Make.up<GameSetting>(o).onExitButtonClicked();

        // The item cell, space cell and tips text are shared templates for all four store UIs.
        GameObject cell = Make.asset("StoreItem", true);
        cell.AddComponent<Image>();
        cell.AddComponent<Button>();
        GameStoreUI_Item item = cell.AddComponent<GameStoreUI_Item>();
        item.uiTextName = Make.text("ItemName", cell.transform);
        item.uiTextInfo = Make.text("ItemInfo", cell.transform);
        item.uiTextCost = Make.text("ItemCost", cell.transform);
        GameObject space = Make.asset("StoreItemSpace", true);
        space.AddComponent<Image>();
        Text tipsText = Make.asset("TipsText", true).AddComponent<Text>();

        // The pack UI has one page set with no name suffix, plus a tips group. The trash UI
        // repeats this and adds its throw button inside the tips group.
        GameStoreUI_Pack pack = store<GameStoreUI_Pack>("GameStorePackFrame", tipsText);
        pack.objBtnItem = cell;
        pack.objBtnItemSpace = space;
        pack.uiTextStoreName = Make.text("uiTextStoreName", pack.transform);
        pages(pack.transform, "", out pack.uiGridItem, out pack.uiGridItemSpace, out pack.uiBtnTurnPageLeft, out pack.uiBtnTurnPageRight, out pack.uiTextPageNum);
        tips(pack.transform, tipsText, out pack.uiGroupTips, out pack.uiTextBoxTips);

        GameStoreUI_Trash trash = store<GameStoreUI_Trash>("GameStoreTrash", tipsText);
        trash.objBtnItem = cell;
        trash.objBtnItemSpace = space;
        trash.uiTextStoreName = Make.text("uiTextStoreName", trash.transform);
        pages(trash.transform, "", out trash.uiGridItem, out trash.uiGridItemSpace, out trash.uiBtnTurnPageLeft, out trash.uiBtnTurnPageRight, out trash.uiTextPageNum);
        tips(trash.transform, tipsText, out trash.uiGroupTips, out trash.uiTextBoxTips);
        trash.uiBtnTrash = Make.button("uiBtnTrash", trash.uiGroupTips, "扔掉");

        // The sell-buy and storage UIs each have two page sets, suffixed _Pack and _Storage, so
        // their object names stay distinct within one prefab.
        GameStoreUI_SellBuy sb = store<GameStoreUI_SellBuy>("GameStoreSellBuy", tipsText);
        sb.objBtnItem = cell;
        sb.objBtnItemSpace = space;
        sb.uiTextStoreName_Pack = Make.text("uiTextStoreName_Pack", sb.transform);
        pages(sb.transform, "_Pack", out sb.uiGridItem_Pack, out sb.uiGridItemSpace_Pack, out sb.uiBtnTurnPageLeft_Pack, out sb.uiBtnTurnPageRight_Pack, out sb.uiTextPageNum_Pack);
        sb.uiTextStoreName_Storage = Make.text("uiTextStoreName_Storage", sb.transform);
        pages(sb.transform, "_Storage", out sb.uiGridItem_Storage, out sb.uiGridItemSpace_Storage, out sb.uiBtnTurnPageLeft_Storage, out sb.uiBtnTurnPageRight_Storage, out sb.uiTextPageNum_Storage);
        tips(sb.transform, tipsText, out sb.uiGroupTips, out sb.uiTextBoxTips);
        sb.uiBtnBuy = Make.button("uiBtnBuy", sb.uiGroupTips, "买");
        sb.uiBtnSell = Make.button("uiBtnSell", sb.uiGroupTips, "卖");

        GameStoreUI_Storage st = store<GameStoreUI_Storage>("GameStoreStorage", tipsText);
        st.objBtnItem = cell;
        st.objBtnItemSpace = space;
        st.uiTextStoreName_Pack = Make.text("uiTextStoreName_Pack", st.transform);
        pages(st.transform, "_Pack", out st.uiGridItem_Pack, out st.uiGridItemSpace_Pack, out st.uiBtnTurnPageLeft_Pack, out st.uiBtnTurnPageRight_Pack, out st.uiTextPageNum_Pack);
        st.uiTextStoreName_Storage = Make.text("uiTextStoreName_Storage", st.transform);
        pages(st.transform, "_Storage", out st.uiGridItem_Storage, out st.uiGridItemSpace_Storage, out st.uiBtnTurnPageLeft_Storage, out st.uiBtnTurnPageRight_Storage, out st.uiTextPageNum_Storage);
        tips(st.transform, tipsText, out st.uiGroupTips, out st.uiTextBoxTips);
        st.uiBtnDeposit = Make.button("uiBtnDeposit", st.uiGroupTips, "存入");
        st.uiBtnFetch = Make.button("uiBtnFetch", st.uiGroupTips, "取出");
    }

    static T store<T>(string name, Text tipsText) where T : GameStoreUIBase
    {
        // Every store UI has a CanvasScaler, its component, and a close button, and is registered
        // under Prefabs/Modules plus its name.
        GameObject go = Make.asset(name, true);
        go.AddComponent<CanvasScaler>();
        T ui = go.AddComponent<T>();
        ui.uiBtnClose = Make.button("uiBtnClose", go.transform, "关闭");
        EngineHost.RegisterPrefab("Prefabs/Modules/" + name, go);
        return ui;
    }

    static void pages(Transform t, string suffix, out GridLayoutGroup items, out GridLayoutGroup spaces, out Button left, out Button right, out Text num)
    {
        // One page set: a space grid, an item grid, buttons labelled < and >, and a page number
        // text, all named with the suffix.
        spaces = Make.grid("uiGridItemSpace" + suffix, t);
        items = Make.grid("uiGridItem" + suffix, t);
        left = Make.button("uiBtnTurnPageLeft" + suffix, t, "<");
        right = Make.button("uiBtnTurnPageRight" + suffix, t, ">");
        num = Make.text("uiTextPageNum" + suffix, t);
    }

    static void tips(Transform t, Text tipsText, out RectTransform group, out UI_AdaptiveTextBox box)
    {
        // The tips group holds a 400 by 200 adaptive text box that uses the shared tips text
        // template.
        group = Make.panel("uiGroupTips", t);
        box = Make.ui("uiTextBoxTips", group).AddComponent<UI_AdaptiveTextBox>();
        box.prefabText = tipsText;
        Make.size(box, 400, 200);
    }
    #endregion

    #region elements
    static void registerElements()
    {
        // The main light is in group 0, while lamp lights are in group 1.
        GameObject light = Make.asset("MainLight");
        LightController lc = light.AddComponent<LightController>();
        lc.gameLight = light.AddComponent<Light>();
        lc.groupId = 0;
        EngineHost.RegisterPrefab("Prefabs/GameElement/MainLight", light);

        GameObject ev = Make.asset("GameEvent", true);
        GameEvent ge = ev.AddComponent<GameEvent>();
        // The event's main and ending groups carry EventTriggers, so Host.find can match them by
        // label.
        ge.uiMainGroup = Make.ui("uiMainGroup", ev.transform);
        ge.uiMainGroup.AddComponent<EventTrigger>();
        ge.uiImage = Make.image("uiImage", ge.uiMainGroup.transform);
        ge.uiTitle = Make.text("uiTitle", ge.uiMainGroup.transform);
        ge.uiText = Make.text("uiText", ge.uiMainGroup.transform);
        ge.uiAuthor = Make.text("uiAuthor", ge.uiMainGroup.transform);
        ge.uiEndingGroup = Make.ui("uiEndingGroup", ev.transform);
        ge.uiEndingGroup.AddComponent<EventTrigger>();
        ge.prefabEndingText = Make.asset("EndingText", true).AddComponent<Text>();
        EngineHost.RegisterPrefab("Prefabs/GameElement/GameEvent", ev);

        EngineHost.RegisterPrefab("Prefabs/GameElement/GameAside", aside<GameAside>("GameAside").gameObject);

        GameAside time = aside<GameAside>("TimeUpdateAside");
        // The time aside's curtain is black at alpha 0.8 and holds four empty white lines at size
        // 40.
        AsideCurtain c = curtain(time.GetComponentInChildren<Canvas>().transform, "Curtain", new Color(0, 0, 0, 0.8f));
        for (int i = 0; i < 4; ++i)
            c.asideTextList.Add(line(string.Empty, 40, Color.white));
        EngineHost.RegisterPrefab("Prefabs/Aside/TimeUpdateAside", time.gameObject);
    }

    public static GameAside.AsideTextData line(string text, int fontSize, Color color)
    {
        GameAside.AsideTextData d = new GameAside.AsideTextData();
        d.text = text;
        d.fontSize = fontSize;
        d.color = color;
        return d;
    }

    public static GameAside.AsideCurtainData page(params string[] lines)
    {
        // A page is black with spacing 20, and each argument becomes a white line at size 36. With
        // no arguments the list stays empty.
        GameAside.AsideCurtainData d = new GameAside.AsideCurtainData();
        d.color = Color.black;
        d.spacing = 20;
        d.asideTextList = new List<GameAside.AsideTextData>();
        foreach (string l in lines)
            d.asideTextList.Add(line(l, 36, Color.white));
        return d;
    }

    /// <summary>
    /// An aside asset: a canvas, and the curtain and text prefabs it builds its pages from.
    /// </summary>
    public static T aside<T>(string name) where T : GameAside
    {
        // Each aside has a Canvas child and black curtain and text templates. Auto play waits 2
        // seconds, and text fade-in and curtain fade-out take 0.5 seconds each.
        GameObject go = Make.asset(name, true);
        T a = go.AddComponent<T>();
        Make.ui("Canvas", go.transform).AddComponent<Canvas>();
        GameObject cur = Make.asset("AsideCurtain", true);
        a.prefabAsideCurtain = curtainComponents(cur, Color.black);
        a.prefabUIText = Make.asset("AsideText", true).AddComponent<Text>();
        a.autoPlayWaitTime = 2f;
        a.textFadeInTime = 0.5f;
        a.curtainFadeOutTime = 0.5f;
        return a;
    }

    public static AsideCurtain curtain(Transform parent, string name, Color color)
    {
        // Builds the curtain in a UI child of parent, with the given color.
        return curtainComponents(Make.ui(name, parent), color);
    }

    static AsideCurtain curtainComponents(GameObject go, Color color)
    {
        // Every curtain is a vertical layout with an AsideCurtain and an Image background in the
        // given color.
        go.AddComponent<VerticalLayoutGroup>();
        AsideCurtain c = go.AddComponent<AsideCurtain>();
        c.background = go.AddComponent<Image>();
        c.background.color = color;
        return c;
    }
    #endregion
}
