using TELRELIN.Debug.Loggers;

namespace TELRELIN
{
    public static class Utility
    {
        public static void Initialize()
        {
            // the log goes to <persistentDataPath>/logs/ of this run
            UnityLogger.Instance.Initialize(new LogTargetUnityClient());
        }
    }
}
