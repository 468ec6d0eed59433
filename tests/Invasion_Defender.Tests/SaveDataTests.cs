/*
 * Writes a save with a few chosen stats, drops them from memory and checks that LoadStats brings
 * each back from the file, while an unlock never set stays unset.
 */
using Xunit;

namespace Invasion_Defender.Tests
{
    public class SaveDataTests
    {
        [Fact]
        public void Stats_saved_to_the_storage_device_are_read_back_from_the_save_file()
        {
            GameRunner.DeleteSave();
            GameRunner.WriteSave(stats =>
            {
                stats.lifetimeScore = 123456;
                stats.towerBuiltCount = 7;
                stats.styleNumber = 2;
                stats.soundVol = 0.3f;
                stats.medalList[12].isAwarded = true;
                return stats;
            });
            // Replacing currentStats means every value asserted below can only come from the file.
            SaveData.currentStats = new SerialData.Stats();

            Assert.True(System.IO.File.Exists(GameRunner.SaveFile));
            Assert.True(SaveData.LoadStats());
            Assert.Equal(123456, SaveData.currentStats.lifetimeScore);
            Assert.Equal(7, SaveData.currentStats.towerBuiltCount);
            Assert.Equal(2, SaveData.currentStats.styleNumber);
            Assert.Equal(0.3f, SaveData.currentStats.soundVol);
            Assert.True(SaveData.currentStats.medalList[12].isAwarded);
            Assert.False(SaveData.currentStats.unlocks[2].isAwarded);
        }
    }
}
