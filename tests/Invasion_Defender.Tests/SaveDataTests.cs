using System.Reflection;
using System.Threading;
using Xunit;

namespace Invasion_Defender.Tests
{
    public class SaveDataTests
    {
        [Fact]
        public void Stats_saved_to_the_storage_device_are_read_back_from_the_save_file()
        {
            GameRunner.DeleteSave();
            SaveData.GetStorageDevice();
            SaveData.currentStats = new SerialData.Stats { lifetimeScore = 123456, towerBuiltCount = 7, styleNumber = 2, soundVol = 0.3f, musicVol = 0.8f };
            SaveData.LoadMedals();
            SaveData.LoadUnlocks();
            SaveData.currentStats.medalList[12].isAwarded = true;

            SaveData.SaveStats();
            ((Thread)typeof(SaveData).GetField("savingThread", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Join();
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
