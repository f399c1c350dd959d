/*
 * Groups the bias percentages per board colour count, 3 to 6, each created with defaults so JSON
 * may leave any out.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class PieceBiasBoostPercentageByColour
{
	[JsonProperty]
	public PieceBiasBoostPercentages m_valuesForThreeColourBoards = new PieceBiasBoostPercentages();

    [JsonProperty]
    public PieceBiasBoostPercentages m_valuesForFourColourBoards = new PieceBiasBoostPercentages();

    [JsonProperty]
    public PieceBiasBoostPercentages m_valuesForFiveColourBoards = new PieceBiasBoostPercentages();

    [JsonProperty]
    public PieceBiasBoostPercentages m_valuesForSixColourBoards = new PieceBiasBoostPercentages();
}
