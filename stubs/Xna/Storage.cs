// Stand-in for XNA 3.1's storage (Microsoft.Xna.Framework.Storage): one storage device, always connected, whose
// containers are real folders under the local application data folder (SavedGames/<container name>).
// Reading and writing the files in them is the game's own code.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected
        {
            get { return true; }
        }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(titleName);
        }
    }

    public class StorageContainer : IDisposable
    {
        public string Path { get; private set; }

        public StorageContainer(string titleName)
        {
            Path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SavedGames", titleName);
            Directory.CreateDirectory(Path);
        }

        public void Dispose()
        {
        }
    }
}
