/// <summary>
/// What a finished purchase sequence took from the player, handed to its success callback so the
/// purchase can be reported with its real cost. A soft currency cost topped up with gems charges
/// both; a real-money purchase charges neither.
/// </summary>
public class CompletedPurchaseData
{
    public int BeansCharged { get; set; }

    public int GemsCharged { get; set; }
}
