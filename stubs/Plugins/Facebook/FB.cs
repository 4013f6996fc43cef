// Stands in for the sign-in SDK: Init records the app id, becomes initialized and calls back; nothing leaves the machine.
using Facebook;

namespace Facebook
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isGameShown);
}

public static class FB
{
    public static bool IsInitialized { get; private set; }

    public static string AppId { get; private set; }

    public static void Init(InitDelegate onInitComplete, string appId, HideUnityDelegate onHideUnity)
    {
        AppId = appId;
        IsInitialized = true;
        if (onInitComplete != null)
        {
            onInitComplete();
        }
    }

    public static void ActivateApp()
    {
    }
}
