/*
 * Registers LitJson converters at startup so JSON doubles load into float fields and ints into
 * long fields.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// LitJsonの型変換登録
/// </summary>
public class LitJsonExtension
{
    [RuntimeInitializeOnLoadMethod]
    static void Initialize()
    {
        JsonMapper.RegisterImporter<double, float>(input => System.Convert.ToSingle(input));
        JsonMapper.RegisterImporter<int, long>(input => System.Convert.ToInt64(input));
    }
}
