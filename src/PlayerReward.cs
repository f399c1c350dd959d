using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZalviZo;

/// <summary>
/// A reward the game hands out: an amount of a PlayerRewardType. It is set in data assets (area
/// completion, team play tiers, menu tutorials) and in the app data's JSON (achievements, shop
/// pack contents).
/// </summary>
[Serializable]
public class PlayerReward
{
    [SerializeField]
    public PlayerRewardType m_rewardType;

    /// <summary>
    /// How much of the reward type: an amount of currency, a number of moves. A lives refill
    /// always fills up to the cap, and a level skip is one skip.
    /// </summary>
    [SerializeField]
    public int m_rewardValue;

    public PlayerRewardType GetRewardType()
    {
        return m_rewardType;
    }

    public int GetRewardValue()
    {
        return m_rewardValue;
    }

    /// <summary>
    /// Plain description of the reward, e.g. "50 gems".
    /// </summary>
    public string GetName()
    {
        switch (m_rewardType)
        {
            case PlayerRewardType.HardCurrency:
                return m_rewardValue + " gems";
            case PlayerRewardType.SoftCurrency:
                return m_rewardValue + " beans";
            case PlayerRewardType.RefillLives:
                return "a full set of lives";
            case PlayerRewardType.SetOfExtraMoves:
                return m_rewardValue + " extra moves";
            case PlayerRewardType.SkipLevel:
                return "a level skip";
        }
        return m_rewardType.ToString();
    }

    /// <summary>
    /// The key this reward is counted under in analytics' consumable counts. Consumables are
    /// counted by reward type, boosts by boost type (GetPopulatedConsumableDictionary holds both);
    /// a reward is never a boost, as boosts are no longer handed out as rewards (PlayerBoostModel
    /// refunds the ones players still held), so this is the reward type's name.
    /// </summary>
    public string GetRewardOrBoostType()
    {
        return m_rewardType.ToString();
    }

    /// <summary>
    /// Gives the reward to the player and saves the change locally; callers that sync with the
    /// server save again themselves. Run as a coroutine. Extra moves and level skips are bought
    /// and used on the spot in the out-of-moves popup, so there is nowhere to keep them as a
    /// reward: such a reward is logged as an error and gives nothing.
    /// </summary>
    public IEnumerator AwardReward()
    {
        bool awarded = true;
        switch (m_rewardType)
        {
            case PlayerRewardType.HardCurrency:
                Singleton<CurrencyManager>.Instance.AwardCurrency(PurchaseCurrency.HardCurrency, m_rewardValue);
                break;
            case PlayerRewardType.SoftCurrency:
                Singleton<CurrencyManager>.Instance.AwardCurrency(PurchaseCurrency.SoftCurrency, m_rewardValue);
                break;
            case PlayerRewardType.RefillLives:
                Singleton<SaveData>.Instance.StatusModel.ReplenishLives(true);
                break;
            default:
                awarded = false;
                DebugLog.LogError("[PlayerReward] A reward of " + GetName() + " cannot be kept, so nothing is given.");
                break;
        }

        if (awarded)
        {
            DebugLog.Log("[PlayerReward] Awarded " + GetName());
            Singleton<SaveData>.Instance.SaveModels(SaveData.SaveType.LocalOnly);
        }
        yield break;
    }

    /// <summary>
    /// A count of 0 for every consumable, keyed by each reward type's and each boost type's name,
    /// so analytics report every consumable even when a purchase holds none of it.
    /// </summary>
    public static Dictionary<string, int> GetPopulatedConsumableDictionary()
    {
        Dictionary<string, int> consumables = new Dictionary<string, int>();
        foreach (string rewardTypeName in Enum.GetNames(typeof(PlayerRewardType)))
        {
            consumables[rewardTypeName] = 0;
        }
        foreach (string boostTypeName in Enum.GetNames(typeof(BoostType)))
        {
            consumables[boostTypeName] = 0;
        }
        return consumables;
    }
}
