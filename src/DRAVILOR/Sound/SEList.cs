/*
 * Supplies string identifiers as public static fields: three numbered series, a set of aliases
 * that reuse series values, three plain literals and a group of prefixes. Each numbered field gets
 * its own identifier as its value through nameof, so the field name and its string always match.
 * The aliases read series fields while the class is being initialized, so the order of the
 * declarations matters. No logic runs here: every value is fixed when the type is first touched,
 * although the fields can still be assigned afterwards.
 */
namespace DRAVILOR.Sound
{
  /// <summary>
  /// A static class cannot be instantiated, so callers read these fields through the type name. The
  /// runtime runs all the field initializers below, in the order they are written, before any field
  /// is read.
  /// </summary>
  public static class SEList
  {
    /// <summary>
    /// The compiler resolves nameof, so system_se_001 holds the text system_se_001. Renaming the
    /// field with a refactoring tool also changes the stored string and therefore the value every
    /// reader gets, but the string can never drift away from the identifier.
    /// </summary>
    public static string system_se_001 = nameof(system_se_001);
    public static string system_se_002 = nameof(system_se_002);
    /// <summary>
    /// The space in nameof (x) is only formatting and gives the same identifier text as nameof(x)
    /// on the lines above.
    /// </summary>
    public static string system_se_003 = nameof (system_se_003);
    public static string system_se_004 = nameof (system_se_004);
    public static string system_se_005 = nameof (system_se_005);
    public static string system_se_006 = nameof (system_se_006);
    public static string system_se_007 = nameof (system_se_007);
    public static string system_se_008 = nameof (system_se_008);
    /// <summary>
    /// The system series runs from 001 to 056, fifty-six fields with three zero-padded digits. For
    /// example, system_se_ followed by 9 padded to three digits gives system_se_009, which is
    /// exactly that field's value.
    /// </summary>
    public static string system_se_009 = nameof (system_se_009);
    public static string system_se_010 = nameof (system_se_010);
    public static string system_se_011 = nameof (system_se_011);
    public static string system_se_012 = nameof (system_se_012);
    public static string system_se_013 = nameof (system_se_013);
    public static string system_se_014 = nameof (system_se_014);
    public static string system_se_015 = nameof (system_se_015);
    public static string system_se_016 = nameof (system_se_016);
    public static string system_se_017 = nameof (system_se_017);
    public static string system_se_018 = nameof (system_se_018);
    public static string system_se_019 = nameof (system_se_019);
    public static string system_se_020 = nameof (system_se_020);
    public static string system_se_021 = nameof (system_se_021);
    public static string system_se_022 = nameof (system_se_022);
    public static string system_se_023 = nameof (system_se_023);
    public static string system_se_024 = nameof (system_se_024);
    public static string system_se_025 = nameof (system_se_025);
    public static string system_se_026 = nameof (system_se_026);
    public static string system_se_027 = nameof (system_se_027);
    public static string system_se_028 = nameof (system_se_028);
    public static string system_se_029 = nameof (system_se_029);
    public static string system_se_030 = nameof (system_se_030);
    public static string system_se_031 = nameof (system_se_031);
    public static string system_se_032 = nameof (system_se_032);
    public static string system_se_033 = nameof (system_se_033);
    public static string system_se_034 = nameof (system_se_034);
    public static string system_se_035 = nameof (system_se_035);
    public static string system_se_036 = nameof (system_se_036);
    public static string system_se_037 = nameof (system_se_037);
    public static string system_se_038 = nameof (system_se_038);
    public static string system_se_039 = nameof (system_se_039);
    public static string system_se_040 = nameof (system_se_040);
    public static string system_se_041 = nameof (system_se_041);
    public static string system_se_042 = nameof (system_se_042);
    public static string system_se_043 = nameof (system_se_043);
    public static string system_se_044 = nameof (system_se_044);
    public static string system_se_045 = nameof (system_se_045);
    public static string system_se_046 = nameof (system_se_046);
    public static string system_se_047 = nameof (system_se_047);
    public static string system_se_048 = nameof (system_se_048);
    public static string system_se_049 = nameof (system_se_049);
    public static string system_se_050 = nameof (system_se_050);
    public static string system_se_051 = nameof (system_se_051);
    public static string system_se_052 = nameof (system_se_052);
    public static string system_se_053 = nameof (system_se_053);
    public static string system_se_054 = nameof (system_se_054);
    public static string system_se_055 = nameof (system_se_055);
    public static string system_se_056 = nameof (system_se_056);
    /// <summary>
    /// Each alias copies the current value of a series field when its initializer runs.
    /// Initializers run in declaration order, so system_se_001 is already set at this point. If an
    /// alias were moved above its source, it would store null. Assigning a new value to
    /// system_se_001 later would not change system_se_common_open.
    /// </summary>
    public static string system_se_common_open = SEList.system_se_001;
    /// <summary>
    /// system_se_common_swipe is its own field that holds the text system_se_011. Comparing a value
    /// against either field therefore gives the same result.
    /// </summary>
    public static string system_se_common_swipe = SEList.system_se_011;
    /// <summary>
    /// system_se_common_button and system_se_footer_button both copy system_se_014 and so hold the
    /// same string. Reassigning one of them later leaves the other unchanged.
    /// </summary>
    public static string system_se_common_button = SEList.system_se_014;
    public static string system_se_footer_button = SEList.system_se_014;
    /// <summary>
    /// system_se_back_button and system_se_cancel_button both copy system_se_003. No alias in this
    /// class refers to system_se_002, system_se_005 or any number above 014 other than those listed
    /// here.
    /// </summary>
    public static string system_se_back_button = SEList.system_se_003;
    public static string system_se_positive_button = SEList.system_se_004;
    public static string system_se_ok_button = SEList.system_se_006;
    public static string system_se_cancel_button = SEList.system_se_003;
    /// <summary>
    /// The battle series runs from 001 to 089, eighty-nine fields built the same way, so each value
    /// equals its field name; for example, battle_se_042 holds battle_se_042.
    /// </summary>
    public static string battle_se_001 = nameof (battle_se_001);
    public static string battle_se_002 = nameof (battle_se_002);
    public static string battle_se_003 = nameof (battle_se_003);
    public static string battle_se_004 = nameof (battle_se_004);
    public static string battle_se_005 = nameof (battle_se_005);
    public static string battle_se_006 = nameof (battle_se_006);
    public static string battle_se_007 = nameof (battle_se_007);
    public static string battle_se_008 = nameof (battle_se_008);
    public static string battle_se_009 = nameof (battle_se_009);
    public static string battle_se_010 = nameof (battle_se_010);
    public static string battle_se_011 = nameof (battle_se_011);
    public static string battle_se_012 = nameof (battle_se_012);
    public static string battle_se_013 = nameof (battle_se_013);
    public static string battle_se_014 = nameof (battle_se_014);
    public static string battle_se_015 = nameof (battle_se_015);
    public static string battle_se_016 = nameof (battle_se_016);
    public static string battle_se_017 = nameof (battle_se_017);
    public static string battle_se_018 = nameof (battle_se_018);
    public static string battle_se_019 = nameof (battle_se_019);
    public static string battle_se_020 = nameof (battle_se_020);
    public static string battle_se_021 = nameof (battle_se_021);
    public static string battle_se_022 = nameof (battle_se_022);
    public static string battle_se_023 = nameof (battle_se_023);
    public static string battle_se_024 = nameof (battle_se_024);
    public static string battle_se_025 = nameof (battle_se_025);
    public static string battle_se_026 = nameof (battle_se_026);
    public static string battle_se_027 = nameof (battle_se_027);
    public static string battle_se_028 = nameof (battle_se_028);
    public static string battle_se_029 = nameof (battle_se_029);
    public static string battle_se_030 = nameof (battle_se_030);
    public static string battle_se_031 = nameof (battle_se_031);
    public static string battle_se_032 = nameof (battle_se_032);
    public static string battle_se_033 = nameof (battle_se_033);
    public static string battle_se_034 = nameof (battle_se_034);
    public static string battle_se_035 = nameof (battle_se_035);
    public static string battle_se_036 = nameof (battle_se_036);
    public static string battle_se_037 = nameof (battle_se_037);
    public static string battle_se_038 = nameof (battle_se_038);
    public static string battle_se_039 = nameof (battle_se_039);
    public static string battle_se_040 = nameof (battle_se_040);
    public static string battle_se_041 = nameof (battle_se_041);
    public static string battle_se_042 = nameof (battle_se_042);
    public static string battle_se_043 = nameof (battle_se_043);
    public static string battle_se_044 = nameof (battle_se_044);
    public static string battle_se_045 = nameof (battle_se_045);
    public static string battle_se_046 = nameof (battle_se_046);
    public static string battle_se_047 = nameof (battle_se_047);
    public static string battle_se_048 = nameof (battle_se_048);
    public static string battle_se_049 = nameof (battle_se_049);
    public static string battle_se_050 = nameof (battle_se_050);
    public static string battle_se_051 = nameof (battle_se_051);
    public static string battle_se_052 = nameof (battle_se_052);
    public static string battle_se_053 = nameof (battle_se_053);
    public static string battle_se_054 = nameof (battle_se_054);
    public static string battle_se_055 = nameof (battle_se_055);
    public static string battle_se_056 = nameof (battle_se_056);
    public static string battle_se_057 = nameof (battle_se_057);
    public static string battle_se_058 = nameof (battle_se_058);
    public static string battle_se_059 = nameof (battle_se_059);
    public static string battle_se_060 = nameof (battle_se_060);
    public static string battle_se_061 = nameof (battle_se_061);
    public static string battle_se_062 = nameof (battle_se_062);
    public static string battle_se_063 = nameof (battle_se_063);
    public static string battle_se_064 = nameof (battle_se_064);
    public static string battle_se_065 = nameof (battle_se_065);
    public static string battle_se_066 = nameof (battle_se_066);
    public static string battle_se_067 = nameof (battle_se_067);
    public static string battle_se_068 = nameof (battle_se_068);
    public static string battle_se_069 = nameof (battle_se_069);
    public static string battle_se_070 = nameof (battle_se_070);
    public static string battle_se_071 = nameof (battle_se_071);
    public static string battle_se_072 = nameof (battle_se_072);
    public static string battle_se_073 = nameof (battle_se_073);
    public static string battle_se_074 = nameof (battle_se_074);
    public static string battle_se_075 = nameof (battle_se_075);
    public static string battle_se_076 = nameof (battle_se_076);
    public static string battle_se_077 = nameof (battle_se_077);
    public static string battle_se_078 = nameof (battle_se_078);
    public static string battle_se_079 = nameof (battle_se_079);
    public static string battle_se_080 = nameof (battle_se_080);
    public static string battle_se_081 = nameof (battle_se_081);
    public static string battle_se_082 = nameof (battle_se_082);
    public static string battle_se_083 = nameof (battle_se_083);
    public static string battle_se_084 = nameof (battle_se_084);
    public static string battle_se_085 = nameof (battle_se_085);
    public static string battle_se_086 = nameof (battle_se_086);
    public static string battle_se_087 = nameof (battle_se_087);
    public static string battle_se_088 = nameof (battle_se_088);
    public static string battle_se_089 = nameof (battle_se_089);
    /// <summary>
    /// These three values are plain literals rather than nameof, so they differ from their field
    /// names; battle_jingle_win, for example, holds jingle_battle_win. Renaming any of these three
    /// fields leaves the stored text unchanged.
    /// </summary>
    public static string battle_jingle_win = "jingle_battle_win";
    /// <summary>
    /// battle_bgm_win and battle_bgm_lose hold two different strings that start with bgm_adv_. No
    /// other field in this class uses that start, and none of the numbered series matches it.
    /// </summary>
    public static string battle_bgm_win = "bgm_adv_06";
    public static string battle_bgm_lose = "bgm_adv_02";
    /// <summary>
    /// The adv series runs from 001 to 070, seventy fields. Together the three series hold 215
    /// nameof values, and each is unique because every field name in the class is unique.
    /// </summary>
    public static string adv_se_001 = nameof (adv_se_001);
    public static string adv_se_002 = nameof (adv_se_002);
    public static string adv_se_003 = nameof (adv_se_003);
    public static string adv_se_004 = nameof (adv_se_004);
    public static string adv_se_005 = nameof (adv_se_005);
    public static string adv_se_006 = nameof (adv_se_006);
    public static string adv_se_007 = nameof (adv_se_007);
    public static string adv_se_008 = nameof (adv_se_008);
    public static string adv_se_009 = nameof (adv_se_009);
    public static string adv_se_010 = nameof (adv_se_010);
    public static string adv_se_011 = nameof (adv_se_011);
    public static string adv_se_012 = nameof (adv_se_012);
    public static string adv_se_013 = nameof (adv_se_013);
    public static string adv_se_014 = nameof (adv_se_014);
    public static string adv_se_015 = nameof (adv_se_015);
    public static string adv_se_016 = nameof (adv_se_016);
    public static string adv_se_017 = nameof (adv_se_017);
    public static string adv_se_018 = nameof (adv_se_018);
    public static string adv_se_019 = nameof (adv_se_019);
    public static string adv_se_020 = nameof (adv_se_020);
    public static string adv_se_021 = nameof (adv_se_021);
    public static string adv_se_022 = nameof (adv_se_022);
    public static string adv_se_023 = nameof (adv_se_023);
    public static string adv_se_024 = nameof (adv_se_024);
    public static string adv_se_025 = nameof (adv_se_025);
    public static string adv_se_026 = nameof (adv_se_026);
    public static string adv_se_027 = nameof (adv_se_027);
    public static string adv_se_028 = nameof (adv_se_028);
    public static string adv_se_029 = nameof (adv_se_029);
    public static string adv_se_030 = nameof (adv_se_030);
    public static string adv_se_031 = nameof (adv_se_031);
    public static string adv_se_032 = nameof (adv_se_032);
    public static string adv_se_033 = nameof (adv_se_033);
    public static string adv_se_034 = nameof (adv_se_034);
    public static string adv_se_035 = nameof (adv_se_035);
    public static string adv_se_036 = nameof (adv_se_036);
    public static string adv_se_037 = nameof (adv_se_037);
    public static string adv_se_038 = nameof (adv_se_038);
    public static string adv_se_039 = nameof (adv_se_039);
    public static string adv_se_040 = nameof (adv_se_040);
    public static string adv_se_041 = nameof (adv_se_041);
    public static string adv_se_042 = nameof (adv_se_042);
    public static string adv_se_043 = nameof (adv_se_043);
    public static string adv_se_044 = nameof (adv_se_044);
    public static string adv_se_045 = nameof (adv_se_045);
    public static string adv_se_046 = nameof (adv_se_046);
    public static string adv_se_047 = nameof (adv_se_047);
    public static string adv_se_048 = nameof (adv_se_048);
    public static string adv_se_049 = nameof (adv_se_049);
    public static string adv_se_050 = nameof (adv_se_050);
    public static string adv_se_051 = nameof (adv_se_051);
    public static string adv_se_052 = nameof (adv_se_052);
    public static string adv_se_053 = nameof (adv_se_053);
    public static string adv_se_054 = nameof (adv_se_054);
    public static string adv_se_055 = nameof (adv_se_055);
    public static string adv_se_056 = nameof (adv_se_056);
    public static string adv_se_057 = nameof (adv_se_057);
    public static string adv_se_058 = nameof (adv_se_058);
    public static string adv_se_059 = nameof (adv_se_059);
    public static string adv_se_060 = nameof (adv_se_060);
    public static string adv_se_061 = nameof (adv_se_061);
    public static string adv_se_062 = nameof (adv_se_062);
    public static string adv_se_063 = nameof (adv_se_063);
    public static string adv_se_064 = nameof (adv_se_064);
    public static string adv_se_065 = nameof (adv_se_065);
    public static string adv_se_066 = nameof (adv_se_066);
    public static string adv_se_067 = nameof (adv_se_067);
    public static string adv_se_068 = nameof (adv_se_068);
    public static string adv_se_069 = nameof (adv_se_069);
    public static string adv_se_070 = nameof (adv_se_070);
    /// <summary>
    /// None of these values matches its field name, and most of them end in an underscore. Text
    /// added after one follows that underscore directly; for example, departure followed by 01
    /// gives departure_01.
    /// </summary>
    public static string departure = "departure_";
    public static string bb_powerup = "bb_powerup_";
    public static string select_deck = "select_deck_";
    public static string accessory_powerup = "accessory_powerup_";
    public static string activity_receive = "activity_receive_";
    public static string activity_complete = "activity_complete_";
    public static string buy_shop = "buy_shop_";
    public static string login_bonus = "login_bonus_";
    /// <summary>
    /// login_bonus_second holds exactly the same text as login_bonus. Strings built from either
    /// with the same suffix are therefore identical, and comparing the two fields cannot tell them
    /// apart.
    /// </summary>
    public static string login_bonus_second = "login_bonus_";
    /// <summary>
    /// powerup_normal and powerup_special both begin with powerup_, so a check for text starting
    /// with powerup_ matches values built from either one.
    /// </summary>
    public static string powerup_normal = "powerup_normal_";
    public static string powerup_special = "powerup_special";
  }
}
