/*
 * Holds a JSON-loaded bonus type and a number of hours, and AwardTimedBonus passes both to the
 * save data's boost model.
 */
using UnityEngine;
using Newtonsoft.Json;
using ZalviZo;

[System.Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TimedBonus
{
    #region Variables

    [JsonProperty]
    public TimedBonusTypes BonusType;
    [JsonProperty]
    public int Hours;

    #endregion // Variables

    public void AwardTimedBonus()
    {
        Singleton<SaveData>.Instance.BoostModel.AwardTimedBonus(BonusType, Hours);
    }
}
