/// <summary>
/// Exposes one read-write float Range for fade implementations.
/// </summary>
public interface IFade
{
    float Range { get; set; }
}
