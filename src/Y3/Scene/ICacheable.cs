namespace Y3.Scene
{
    /// <summary>
    /// A scene root that keeps some state when it is left: SceneTransfer stores its Cache under the
    /// scene's path and hands it back through OnRestore when the player goes back to the scene.
    /// </summary>
    public interface ICacheable
    {
        CacheObject Cache { get; }
        void OnRestore(CacheObject cache);
    }
}
