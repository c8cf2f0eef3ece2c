/*
 * Groups achievement identifier strings as compile-time constants; being const, each value is
 * copied into any assembly that reads it, so changing one means rebuilding those callers.
 */
using UnityEngine;

public static class GPGSIds
{
    public const string achievement__5 = "YOUR_ACHIEVEMENT_ID_5";
    public const string achievement__6 = "YOUR_ACHIEVEMENT_ID_6";
    public const string achievement__7 = "YOUR_ACHIEVEMENT_ID_7";
    public const string achievement__1 = "YOUR_ACHIEVEMENT_ID_1";
    public const string achievement__2 = "YOUR_ACHIEVEMENT_ID_2";
    public const string achievement__3 = "YOUR_ACHIEVEMENT_ID_3";
    public const string achievement__4 = "YOUR_ACHIEVEMENT_ID_4";
}
