using System.Collections.Generic;
using Xunit;

public class TableTests
{
    [Fact]
    public void ShippedTablesLoadByKeyIndexAndLanguage()
    {
        using (new TestGame())
        {
            var actions = TableDataManager<TBL_Action>.instance.getTbls(0);
            Assert.Equal("睡觉", actions[1001].Name);
            Assert.Equal(1000, actions[1001].ClassId);
            Assert.Null(TableDataManager<TBL_Action>.instance.getTbls(1));

            var cons = TableDataManager<TBL_ConditionFunction>.instance;
            Assert.Equal("总是", cons.getTbls(0)[1].Name);
            Assert.Equal("金钱≥10", cons.getTbls(1)[2].Name);
            Assert.Same(cons.getTbls(0), cons.getTbls(MainGame.Language.Null));
            Assert.Null(cons.getTbls(MainGame.Language.Chinese));
            Assert.Null(cons.getTbls(2));

            var ages = TableDataManager<TBL_HumanAgeRate>.instance.getTbls();
            for (int age = 3; age <= 12; ++age)
                Assert.True(ages.ContainsKey(age));
            Assert.True(ages.ContainsKey(100));
            // Item times are read in minutes and kept in seconds after the game's init.
            Assert.Equal(1440 * 60f, TableDataManager<TBL_Item>.instance.getTbls(0)[1].Time);
        }
    }

    [Fact]
    public void LoadingAPathAgainKeepsItsIndexAndEmptyCellsKeepDefaults()
    {
        using (new TestGame())
        {
            var tm = TableDataManager<TBL_ConditionFunction>.instance;
            tm.load(DataPathManager.tbls + "ConditionFunctionEvent.tbl", MainGame.Language.Null);
            Assert.NotNull(tm.getTbls(1));
            Assert.Null(tm.getTbls(2));
            Assert.Equal(0, tm.getTbls(0)[101].ExtraValue1);
            Assert.Equal(string.Empty, TableDataManager<TBL_Event>.instance.getTbls(0)[1].Author);
        }
    }
}
