namespace Y3.Scene
{
    /// <summary>The kinds of event EventManager dispatches; NONE is never sent.</summary>
    public enum EVENT_TYPE { NONE }

    /// <summary>What EventManager sends each event of a type it was added for to.</summary>
    public interface IEventListener
    {
        void DispatchEvent(EventBase arg);
    }
}
