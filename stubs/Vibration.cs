// Stand-in for the vibration plugin: the phone's vibrator, printed.
public static class Vibration
{
    public static void Vibrate(long milliseconds) { UnityEngine.Debug.Log("[vibrate] " + milliseconds + " ms"); }
}
