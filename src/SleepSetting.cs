using UnityEngine;

/// <summary>
/// アプリケーションのスリープ時間の管理
/// </summary>
public static class SleepSetting
{
    /// <summary>
    /// スリープオフにします
    /// </summary>
    public static void Off()
    {
        // Keeps the screen on until On is called.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// スリープオンにします
    /// </summary>
    public static void On()
    {
        // Gives screen sleep back to the device setting.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }
}
