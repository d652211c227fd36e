/// <summary>
/// Life stage of a board block: Suspend (placed, not falling), Falling, Normal (at rest), Cleaning (matched),
/// Combine (sliding into a special block), PendingForCollect (flying to a goal), InDisappear (being removed).
/// </summary>
public enum BlockState
{
    Suspend,
    Normal,
    Falling,
    Cleaning,
    Combine,
    PendingForCollect,
    InDisappear,
}

/// <summary>
/// Special effect of a block made from 4 (Boom), 5 (Star) or 6 and more (Cross) blocks.
/// </summary>
public enum BlockEffect
{
    None,
    Boom,
    Star,
    Cross,
}
