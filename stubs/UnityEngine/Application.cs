// Stand-in for the game engine's (Unity's) UnityEngine.Application: the paths and the network
// state are the device's, set by the host.
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// In Unity, dataPath, streamingAssetsPath, persistentDataPath and internetReachability are
        /// read-only. Here the host sets them, and streamingAssetsPath keeps the starting dataPath
        /// even after dataPath changes.
        /// </summary>
        public static string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        static string persistentData = Path.Combine(Path.GetTempPath(), "game-persistent");
        public static string streamingAssetsPath = Path.Combine(dataPath, "StreamingAssets");
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(persistentData);
                return persistentData;
            }
            set { persistentData = value; }
        }

        internal static void RaiseLog(string text, LogType type)
        {
            LogCallback callback = logMessageReceived;
            if (callback != null)
            {
                callback(text, string.Empty, type);
            }
        }

        internal static void ClearLogListeners()
        {
            logMessageReceived = null;
        }
    }
}
