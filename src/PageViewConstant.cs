/// <summary>
/// Asset paths for page transition effects: the first group points at material, render target,
/// image and animation assets under Layouts/Prefabs/Menu, and the second at numbered textures under
/// Textures/Transition. The number in each TransitionN name equals the last segment of its path.
/// </summary>
public static class PageViewConstant
{
    /// <summary>
    /// The material and render target share the Shader subfolder, while the image and animations
    /// sit at the Menu root.
    /// </summary>
    public const string MaterialPath = "Layouts/Prefabs/Menu/Shader/TransitMaskMat";
    public const string RenderTargetPath = "Layouts/Prefabs/Menu/Shader/TransitMask";
    public const string EmptyImagePath = "Layouts/Prefabs/Menu/square";
    public const string CenterAnim = "Layouts/Prefabs/Menu/center";
    public const string GradientAnim = "Layouts/Prefabs/Menu/grd";
    public const string TestAnim = "Layouts/Prefabs/Menu/test";


    /// <summary>
    /// Numbers run from 4 to 62 with gaps; a number not listed, such as 5, has no constant here.
    /// </summary>
    public const string Transition4 = "Textures/Transition/4";
    public const string Transition8 = "Textures/Transition/8";
    public const string Transition9 = "Textures/Transition/9";
    public const string Transition15 = "Textures/Transition/15";
    public const string Transition17 = "Textures/Transition/17";
    public const string Transition18 = "Textures/Transition/18";
    public const string Transition31 = "Textures/Transition/31";
    public const string Transition38 = "Textures/Transition/38";
    public const string Transition39 = "Textures/Transition/39";
    public const string Transition40 = "Textures/Transition/40";
    public const string Transition46 = "Textures/Transition/46";
    public const string Transition47 = "Textures/Transition/47";
    public const string Transition48 = "Textures/Transition/48";
    public const string Transition49 = "Textures/Transition/49";
    public const string Transition53 = "Textures/Transition/53";
    public const string Transition62 = "Textures/Transition/62";

}
