using System;

namespace UniRx.Triggers
{
    /// <summary>
    /// Directions of a flick as bit flags: ObservableFlickTrigger reports an axis flag or a diagonal
    /// made of two (Right | Up). The upper-case names are the same flags as the listeners spell them.
    /// </summary>
    [Flags]
    public enum FlickType
    {
        None = 0,
        Left = 1,
        Right = 2,
        Up = 4,
        Down = 8,
        LEFT = Left,
        RIGHT = Right,
        UPLEFT = Up | Left,
        UPRIGHT = Up | Right,
        DOWNLEFT = Down | Left,
        DOWNRIGHT = Down | Right,
    }
}
