/// <summary>
/// Contract for showing and hiding a loading indicator.
/// </summary>
public interface ILoading
{
    void ShowLoading();
    void HideLoding();
}
