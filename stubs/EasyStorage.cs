// Stand-in for EasyStorage, the Xbox 360 save-device library that no registry serves.
// A device is a folder on disk (the XBOXMATH_SAVES setting, else "XboxMathGames" in the
// user's local application data); a container is a folder in it and a file a real file.
// Saves complete before SaveAsync returns.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public delegate void FileAction(Stream stream);

    public enum Language
    {
        Japanese,
        English,
        Spanish,
        German,
        French,
        Italian
    }

    public static class EasyStorageSettings
    {
        public static Language[] SupportedLanguages { get; private set; }

        public static void SetSupportedLanguages(params Language[] languages)
        {
            SupportedLanguages = languages;
        }
    }

    public enum SaveDeviceEventResponse
    {
        Nothing,
        Prompt,
        Force
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }
    }

    public interface IAsyncSaveDevice
    {
        bool IsReady { get; }
        bool FileExists(string containerName, string fileName);
        void Load(string containerName, string fileName, FileAction loadAction);
        void SaveAsync(string containerName, string fileName, FileAction saveAction);
    }

    public abstract class SaveDevice : GameComponent, IAsyncSaveDevice
    {
        string root;
        int promptFrames;

        protected SaveDevice() : base(null)
        {
        }

        /// <summary>
        /// DeviceSelectorCanceled and DeviceDisconnected are never raised in this stub, unlike
        /// EasyStorage, which raises them when the player cancels the selector or the device is
        /// removed.
        /// </summary>
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
        public event EventHandler DeviceSelected;

        public bool IsReady
        {
            get { return root != null; }
        }

        /// <summary>Asks for a device; the selector is open for a frame, then the device is chosen.</summary>
        public void PromptForDevice()
        {
            // No selector is shown in this stub. The folder is chosen on the second Update after
            // this call, with no player choice, unlike EasyStorage, which opens the Guide's
            // storage device selector.
            promptFrames = 2;
        }

        public override void Update(GameTime gameTime)
        {
            if (promptFrames > 0 && --promptFrames == 0)
            {
                string folder = Environment.GetEnvironmentVariable("XBOXMATH_SAVES");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "XboxMathGames");
                Directory.CreateDirectory(folder);
                root = folder;
                if (DeviceSelected != null)
                    DeviceSelected(this, EventArgs.Empty);
            }
            base.Update(gameTime);
        }

        string PathOf(string containerName, string fileName)
        {
            if (!IsReady)
                throw new InvalidOperationException("No save device is selected.");
            return Path.Combine(root, containerName, fileName);
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(PathOf(containerName, fileName));
        }

        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            using (FileStream stream = File.OpenRead(PathOf(containerName, fileName)))
                loadAction(stream);
        }

        public void SaveAsync(string containerName, string fileName, FileAction saveAction)
        {
            string path = PathOf(containerName, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
                saveAction(stream);
        }
    }

    public class SharedSaveDevice : SaveDevice
    {
    }
}
