/*
 * Shared string keys for modal code; being const, the values are compiled into each caller.
 */
using UnityEngine;
public static class ModalConstant
{
    public const string Ok = "ok";
    public const string Cancel = "cancel";
    public const string Label = "label";
    public const string Title = "title";
    public const string Base = "base";
    public const string PRESSED_KEY = "__SPECIALPRESSED";
}
