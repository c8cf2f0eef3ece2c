namespace Elranix {
    /// <summary>
    /// プロセス.
    /// </summary>
    public interface IProcess
    {
        /// <summary>
        /// Play and Stop are the only controls declared here.
        /// </summary>
        void Play();
        void Stop();
    }


    

}
