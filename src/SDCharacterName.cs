/*
 * Maps a numeric character id to its short name string from a fixed table.
 */
using UnityEngine;

public static class SDCharacterName
{
    static readonly string[] charashortName = {
        string.Empty,
        "yy",
        "mt",
        "fi",
        "ii",
        "km",
        "sw",
        "gm",
        "sn",
        "wn",
        "td",
        "ai",
        "ck",
        "yt",
        "us",
        "sn",
        "sa",
        "nk",
        "hu",
        "mf",
    };

    public static string GetCharacterShortName(long id)
    {
        // Ids of zero or less, or 20 and above, fall back to index 1, so the empty entry at 0 is
        // never returned.
        if (id <= 0 || id >= charashortName.Length)
        {
            id = 1;
        }

        return charashortName[ id ];
    }
}
