/*
 * Designer-set values for a new game, stored as a ScriptableObject asset: starting currencies and
 * boost stocks, the lives cap, the hidden puzzle piece texture, building repair star counts and
 * the reward cooldown.
 */
using UnityEngine;

public class GameDefaults : ScriptableObject
{
    public int StartingHardCurrency;
    public int StartingSoftCurrency;
    public int StartingSwapPiecesBoosts;
    public int StartingRemovePieceBoosts;
    public int StartingRedBoosts;
    public int StartingYellowBoosts;
    public int StartingBlueBoosts;
    public int StartingPurpleBoosts;
    public int StartingOrangeBoosts;
    public int StartingGreenBoosts;
    public int DefaultLivesCap;
    public Texture2D HiddenPuzzlePiece;
    public int StarsForBuildingPartiallyRepaired;
    public int StarsForBuildingFullyRepaired;
    public int StandardBuildingRewardCooldownInHours;
}
