/*
 * Maps each page transition kind to a resource path string and back, in a fixed set of shared
 * instances. Each instance's constructor registers it in two static lookup tables, one keyed by
 * path and one by enum value. The explicit casts read those tables to turn a path or an enum value
 * back into its instance. ToString gives the path and ToValue gives the enum value.
 */
using System;
using System.Collections.Generic;

public sealed class PageViewTransitionTypeEnum
{
    /// <summary>
    /// Members take sequential values from Empty = 0, so Center is 1, Gradient 2, and so on up to
    /// Transition62 at 19; the names do not set the numbers.
    /// </summary>
    public enum Enum
    {
        Empty = 0,
        Center,
        Gradient,
        Test,
        Transition4,
        Transition8,
        Transition9,
        Transition15,
        Transition17,
        Transition18,
        Transition31,
        Transition38,
        Transition39,
        Transition40,
        Transition46,
        Transition47,
        Transition48,
        Transition49,
        Transition53,
        Transition62,
    }

    private readonly string name;
    private readonly Enum value;
    /// <summary>
    /// Private, so the static fields below are the only instances; each one registers itself by
    /// indexer assignment, so a second instance with the same path or enum value would replace the
    /// first in the table.
    /// </summary>
    private PageViewTransitionTypeEnum(Enum value, string name)
    {
        this.name = name;
        this.value = value;
        Cache[name] = this;
        CacheEnum[value] = this;
    }

    /// <summary>
    /// These two tables must stay declared above the static instances: static initializers run in
    /// text order, and a constructor running before them would hit null dictionaries and fail type
    /// initialization.
    /// </summary>
    private static readonly Dictionary<string, PageViewTransitionTypeEnum> Cache = new Dictionary<string, PageViewTransitionTypeEnum>();
    private static readonly Dictionary<Enum, PageViewTransitionTypeEnum> CacheEnum = new Dictionary<Enum, PageViewTransitionTypeEnum>();

    public override string ToString()
    {
        return name;
    }

    public Enum ToValue()
    {
        return value;
    }

    /// <summary>
    /// Its path is String.Empty, so casting an empty string returns this instance.
    /// </summary>
    public static readonly PageViewTransitionTypeEnum Empty = new PageViewTransitionTypeEnum(Enum.Empty, String.Empty);
    public static readonly PageViewTransitionTypeEnum Center = new PageViewTransitionTypeEnum(Enum.Center, "Layouts/Prefabs/Menu/center");
    public static readonly PageViewTransitionTypeEnum Gradient = new PageViewTransitionTypeEnum(Enum.Gradient, "Layouts/Prefabs/Menu/grd");
    public static readonly PageViewTransitionTypeEnum Test = new PageViewTransitionTypeEnum(Enum.Test, "Layouts/Prefabs/Menu/test");
    public static readonly PageViewTransitionTypeEnum Transition4 = new PageViewTransitionTypeEnum(Enum.Transition4, "Textures/Transition/4");
    public static readonly PageViewTransitionTypeEnum Transition8 = new PageViewTransitionTypeEnum(Enum.Transition8, "Textures/Transition/8");
    public static readonly PageViewTransitionTypeEnum Transition9 = new PageViewTransitionTypeEnum(Enum.Transition9, "Textures/Transition/9");
    public static readonly PageViewTransitionTypeEnum Transition15 = new PageViewTransitionTypeEnum(Enum.Transition15, "Textures/Transition/15");
    public static readonly PageViewTransitionTypeEnum Transition17 = new PageViewTransitionTypeEnum(Enum.Transition17, "Textures/Transition/17");
    public static readonly PageViewTransitionTypeEnum Transition18 = new PageViewTransitionTypeEnum(Enum.Transition18, "Textures/Transition/18");
    public static readonly PageViewTransitionTypeEnum Transition31 = new PageViewTransitionTypeEnum(Enum.Transition31, "Textures/Transition/31");
    public static readonly PageViewTransitionTypeEnum Transition38 = new PageViewTransitionTypeEnum(Enum.Transition38, "Textures/Transition/38");
    public static readonly PageViewTransitionTypeEnum Transition39 = new PageViewTransitionTypeEnum(Enum.Transition39, "Textures/Transition/39");
    public static readonly PageViewTransitionTypeEnum Transition40 = new PageViewTransitionTypeEnum(Enum.Transition40, "Textures/Transition/40");
    public static readonly PageViewTransitionTypeEnum Transition46 = new PageViewTransitionTypeEnum(Enum.Transition46, "Textures/Transition/46");
    public static readonly PageViewTransitionTypeEnum Transition47 = new PageViewTransitionTypeEnum(Enum.Transition47, "Textures/Transition/47");
    public static readonly PageViewTransitionTypeEnum Transition48 = new PageViewTransitionTypeEnum(Enum.Transition48, "Textures/Transition/48");
    public static readonly PageViewTransitionTypeEnum Transition49 = new PageViewTransitionTypeEnum(Enum.Transition49, "Textures/Transition/49");
    public static readonly PageViewTransitionTypeEnum Transition53 = new PageViewTransitionTypeEnum(Enum.Transition53, "Textures/Transition/53");
    public static readonly PageViewTransitionTypeEnum Transition62 = new PageViewTransitionTypeEnum(Enum.Transition62, "Textures/Transition/62");

    /// <summary>
    /// Returns the instance whose path equals str exactly (ordinal, case-sensitive); an unknown
    /// path throws InvalidCastException, and a null string makes Dictionary.TryGetValue throw
    /// ArgumentNullException instead.
    /// </summary>
    public static explicit operator PageViewTransitionTypeEnum(string str)
    {
        PageViewTransitionTypeEnum result;
        if (Cache.TryGetValue(str, out result))
        {
            return result;
        }
        throw new InvalidCastException();
    }

    /// <summary>
    /// An integer cast to Enum that matches no member, such as (Enum)99, finds nothing in the table
    /// and throws InvalidCastException.
    /// </summary>
    public static explicit operator PageViewTransitionTypeEnum(Enum enm)
    {
        PageViewTransitionTypeEnum result;
        if (CacheEnum.TryGetValue(enm, out result))
        {
            return result;
        }
        throw new InvalidCastException();
    }
}
