// The start (stands in for the Unity player): the Android stand-in the player talks to.
using Android;

static class Device
{
    public static AndroidDevice Current;

    /// Installs the Android stand-in with the settings file (null: its default settings).
    public static void Install(string settingsFile)
    {
        Current = AndroidDevice.Install(settingsFile);
    }

    /// A message the app sends unasked (robot lost 9, battery 24, low battery 62).
    public static void Send(int code, bool status, string data)
    {
        Current.Send(code, status, data);
    }
}
