namespace TeleScope
{
    /// <summary>
    /// Direction of a manual move or a pulse. The order follows ASCOM's GuideDirections, so a
    /// guide direction casts straight onto it.
    /// </summary>
    public enum TelescopeDirection
    {
        North,
        South,
        East,
        West
    }

    /// <summary>
    /// Speed steps. MoveRA, MoveDec and SetSpeed shift the value down by one before matching, so
    /// Stop, the value after Fast, takes the halt branch.
    /// </summary>
    public enum TelescopeSpeed
    {
        Guide,
        Low,
        Middle,
        Fast,
        Stop
    }

    /// <summary>
    /// Side of the pier the telescope is on
    /// </summary>
    public enum TelescopeSide
    {
        TeleEast,
        TeleWest
    }

    /// <summary>
    /// Result of CheckTarget
    /// </summary>
    public enum TargetPos
    {
        CanMove,
        MeridianOver,
        BelowHorizon
    }
}
