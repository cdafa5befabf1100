/*
 * Checks table loading through TableDataManager after the game's init has loaded its tables.
 */
using Xunit;

public class TableTests
{
    [Fact]
    public void LoadingAPathAgainKeepsItsIndexAndEmptyCellsKeepDefaults()
    {
        using (new TestGame())
        {
            var tm = TableDataManager<TBL_ConditionFunction>.instance;
            // Reloading this path leaves its table at index 1 and adds none at index 2.
            tm.load(DataPathManager.tbls + "ConditionFunctionEvent.tbl", MainGame.Language.Null);
            Assert.NotNull(tm.getTbls(1));
            Assert.Null(tm.getTbls(2));
            Assert.Equal(0, tm.getTbls(0)[101].ExtraValue1);
            // Empty cells read as 0 for numbers and as an empty string for text.
            Assert.Equal(string.Empty, TableDataManager<TBL_Event>.instance.getTbls(0)[1].Author);
            // Item times are read in minutes and kept in seconds after the game's init.
            Assert.Equal(1440 * 60f, TableDataManager<TBL_Item>.instance.getTbls(0)[1].Time);
        }
    }
}
