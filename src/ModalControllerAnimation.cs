/// <summary>
/// How a dialog appears or goes (ModalObject.OnModalAppear / OnModalDisapppear): a short fade, the fade-in
/// taking no input until it ends, except with FadeInUnlock.
/// </summary>
public enum ModalControllerAnimation
{
    ModalAnimFadeIn,
    ModalAnimFadeOut,
    ModalAnimFadeInUnlock,
}
