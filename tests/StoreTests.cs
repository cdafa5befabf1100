/*
 * Checks the item store through commands and UI clicks: stacking and removing items, the pack
 * window's pages, buy and sell prices, the shop, the storage box and the trash can. Each test
 * starts a new game and opens a goods object's window by placing the player on it with
 * immediatelyMoveTo. It then clicks items and buttons by name and reads the player's pack, the
 * goods object's pack, the log and the printed screen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests
{
    [Fact]
    public void ItemCommandsStackDestroyDiscardAndCarryTheirBuff()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            // Six apples fill one stack of 5 and start a second of 1, so a stack holds five.
            for (int i = 0; i < 6; ++i)
                g.run("type item 1");
            Assert.Equal(new[] { 5, 1 }, p.findItemList(1).Select(ig => ig.count).ToArray());
            // Removing one apple leaves 4 in the first stack.
            g.run("type item - 1");
            Assert.Equal(4, p.findItem(1).count);
            g.run("type item 2");
            // Holding the toy car gives buff 501, and the gain is printed.
            Assert.Equal(1, p.buffController.getBuffCount(501));
            Assert.Contains("获得:</color>[玩具车]", g.screen());
            int id = p.findItem(2).goodsId;
            // The ~ form discards by goodsId, and dropping the car takes its buff 501 away again.
            g.run("type item ~ " + id);
            Assert.Null(p.findItem(2));
            Assert.Equal(0, p.buffController.getBuffCount(501));
            Assert.Contains("失去:</color>[玩具车]", g.screen());
            // Removing item 7, which the pack does not hold, and adding the unknown item 77 both
            // leave the pack at its two apple stacks.
            g.run("type item - 7", "type item 77");
            Assert.Equal(2, p.goodsPack.itemList.Count);
        }
    }

    [Fact]
    public void PackWindowPagesAndCloses()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            TestGame.player.immediatelyMoveTo(2020, 1, 1010);
            // Nine textbooks show as 8 on the first page and 1 on the second, so a page holds
            // eight items.
            for (int i = 0; i < 9; ++i)
                g.run("type item 3");
            g.run("click uiGoodsPackBtn", "wait 0.1");
            string screen = g.screen();
            Assert.Contains("[uiTextPageNum] 1", screen);
            Assert.Equal(8, screen.Split('\n').Count(l => l == "[ItemName] 课本"));
            g.run("click uiBtnTurnPageRight", "wait 0.1");
            screen = g.screen();
            Assert.Contains("[uiTextPageNum] 2", screen);
            Assert.Single(screen.Split('\n').Where(l => l == "[ItemName] 课本"));
            // The last page shows no right-turn arrow.
            Assert.DoesNotContain("[Text] >", screen);
            g.run("click uiBtnClose", "wait 0.1");
            Assert.DoesNotContain("uiTextPageNum", g.screen());
            // The pack, opened from the HUD, leaves the meal running.
            Assert.Equal(1010, TestGame.player.actController.currentAct.data.ActionId);
            g.run("click uiGoodsPackBtn", "wait 0.1");
            // Reopening after a close starts again at page 1.
            Assert.Contains("[uiTextPageNum] 1", g.screen());
        }
    }

    [Fact]
    public void PricesFollowWearAndFreshness()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            GameWorldManager w = TestGame.world;
            // A new item at full durability and lifeTime buys at its Cost of 10.
            ItemGoods ig = ItemGoods.create(1, new TBL_Item { Cost = 10, Durability = 100, Time = 100 }, null);
            Assert.Equal(10f, w.getItemBuyCost(ig));
            ig.lifeTime = 50;
            // With half its freshness left, the price halves to 5.
            Assert.Equal(5f, w.getItemBuyCost(ig));
            ig.durability = 20;
            // Durability 20 of 100 brings the price down to 3.5.
            Assert.Equal(3.5f, w.getItemBuyCost(ig));
            ig.durability = 1;
            ig.count = 2;
            // The price covers the whole stack: two items at durability 1 buy for 6 and sell for
            // 4.8, which is 80% of that.
            Assert.Equal(6f, w.getItemBuyCost(ig));
            Assert.Equal(4.8f, w.getItemSellCost(ig));
        }
    }

    [Fact]
    public void ShopBuysSellsAndRefuses()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame().run("type hour 10", "type scene 2001", "wait 2.5");
            Player p = TestGame.player;
            // Goods 2100 with action 1070 opens the shop window; no buy button is printed until an
            // item is picked.
            p.immediatelyMoveTo(2100, 1, 1070);
            g.run("wait 0.1");
            Assert.DoesNotContain("[Text] 买", g.screen());
            g.run("click 玩具车", "click uiBtnBuy");
            // With the starting money the toy car can't be bought, and the only result is a log
            // line.
            Assert.True(g.logged("= =!钱不够..."));
            // Turning the pack's page keeps the shop's item picked.
            g.run("type money 100", "click 玩具车", "click uiBtnTurnPageRight_Pack", "click uiBtnBuy", "click uiBtnBuy", "click uiBtnTurnPageLeft_Pack");
            // The purchases across a pack page turn take the money from 100 to 70, with no
            // exception in the log.
            Assert.Equal(70f, p.money);
            Assert.False(g.logged("Exception"));
            Assert.NotNull(p.findItem(2));
            g.run("type item 4", "wait 0.1", "click 旧报纸", "click uiBtnSell");
            // The shop refuses item 4, the newspaper.
            Assert.True(g.logged("这家店不收这个..."));
            g.run("click 玩具车", "click uiBtnSell");
            // Selling the toy car back adds 24.
            Assert.Equal(94f, p.money);
            Assert.Null(p.findItem(2));
            Goods counter = TestGame.world.sceneManager.currentScene.findGoods(2100, 1);
            for (int i = 0; i < 6; ++i)
                counter.goodsPack.createItem(3);
            g.run("type item 1", "wait 0.1", "click 苹果", "click uiBtnTurnPageRight_Storage", "click uiBtnSell");
            Assert.Null(p.findItem(1));
            // The pack is filled with textbooks until no slot is empty, so buying one more is
            // refused with a log line.
            while (p.goodsPack.haveEmptySpace)
                p.createItem(3);
            g.run("wait 0.1", "click 课本", "click uiBtnBuy");
            Assert.True(g.logged("东西太多拿不下啦!"));

            g.run("click uiBtnClose", "wait 0.1");
            // Closing the shop ends the action, but the player still stands at goods 2100, which
            // offers 购物 again.
            Assert.Null(p.actController.currentAct);
            Assert.Equal(2100, p.currentEnterGoods.classID);
            Assert.Contains("[Text] 购物", g.screen());
        }
    }

    [Fact]
    public void StorageKeepsItemsAndTrashWearsThem()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            g.run("type item 1", "type item 3");
            p.immediatelyMoveTo(2110, 1, 1050);
            // Goods 2110 with action 1050 opens the storage box; depositing the only apple leaves
            // the pack with no item 1.
            g.run("wait 0.1", "click 苹果", "click uiBtnDeposit");
            Goods box = TestGame.world.sceneManager.currentScene.findGoods(2110, 1);
            Assert.Single(box.goodsPack.itemList);
            Assert.Null(p.findItem(1));
            // The box keeps food fresh twice as long as the pack.
            ItemGoods apple = box.goodsPack.itemList[0];
            float life = apple.lifeTime, bookLife = p.findItem(3).lifeTime;
            // An update of 600 takes 300 off the boxed apple's lifeTime and nothing off the
            // textbook in the pack.
            TestGame.world.onGameTimeUpdate(600);
            Assert.Equal(life - 300, apple.lifeTime, 1);
            Assert.Equal(bookLife, p.findItem(3).lifeTime);
            // The apple is fetched back after a pack page turn, which keeps it picked.
            g.run("wait 0.1", "click 苹果", "click uiBtnTurnPageRight_Pack", "click uiBtnFetch");
            Assert.NotNull(p.findItem(1));
            g.run("click uiBtnClose");

            ItemGoods book = p.findItem(3);
            p.immediatelyMoveTo(2120, 1, 1060);
            g.run("wait 0.1", "click 课本", "click uiBtnTrash");
            // Trashing at goods 2120 takes the textbook out of the pack and leaves it at 80
            // durability.
            Assert.Equal(80f, book.durability);
            Assert.Null(p.findItem(3));
            for (int i = 0; i < 4; ++i)
                p.createItem(2);
            g.run("wait 0.1");
            for (int i = 0; i < 4; ++i)
                g.run("click 玩具车", "click uiBtnTrash", "wait 0.1");
            Assert.True(g.logged("垃圾桶塞满了..."));
            Assert.Equal(4, TestGame.world.sceneManager.currentScene.findGoods(2120, 1).goodsPack.itemList.Count);
        }
    }
}
