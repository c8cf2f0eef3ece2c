/*
 * SortButton adds nothing to MenuToggle; SettingView creates one for each choice in a group.
 */
namespace Y3.View.Thumb {
    public class SortButton : MenuToggle {
    }
}
