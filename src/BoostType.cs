/// <summary>
/// The colour boosts raise one piece colour's drop chance before a level; RemovePiece and
/// SwapPieces are the in-game boosts.
/// </summary>
public enum BoostType
{
    Red,
    Blue,
    Green,
    Orange,
    Purple,
    Yellow,
    White,
    RemovePiece,
    SwapPieces,
}
