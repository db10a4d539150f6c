namespace AnimationOrTween
{
/// <summary>
/// Tween-based animation may result in a few different events that can be used to trigger some action.
/// </summary>

public enum EnableCondition
{
    /// <summary>
    /// DoNothing is 0, the enum's default value.
    /// </summary>
    DoNothing = 0,
    EnableThenPlay,
}

/// <summary>
/// Tween-based animation may result in a few different events that can be used to trigger some action.
/// </summary>

public enum DisableCondition
{
    /// <summary>
    /// The signs match Direction: -1 reverse, 1 forward, and 0 for neither.
    /// </summary>
    DisableAfterReverse = -1,
    DoNotDisable = 0,
    DisableAfterForward = 1,
}

/// <summary>
/// Reverse-direction animations take into consideration the current animation direction,
/// animation play factor and reverses it rather than simply playing it backwards.
/// It's similar to calling animation.PlayReverse().
/// </summary>

public enum Direction
{
    /// <summary>
    /// Toggle is 0, the enum's default value.
    /// </summary>
    Reverse = -1,
    Toggle = 0,
    Forward = 1,
}
}
