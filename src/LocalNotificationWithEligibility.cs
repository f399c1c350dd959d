/*
 * Serialisable rule for one local notification. It holds named-text keys for the title and body, a
 * mode that inserts player values into the body, eligibility conditions, a delay in minutes and an
 * exclusivity mask. LocalNotificationScheduler uses PassesAllConditions and GetFlags to choose
 * rules, then reads the title, body and time from each chosen rule. Only fields marked
 * JsonProperty are serialised.
 */
using UnityEngine;
using System;
using ZalviZo;
using Newtonsoft.Json;

/// <summary>
/// Class that serializes both text, some math modes, conditions (and exclusivity mask) for when to show up.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class LocalNotificationWithEligibility
{
    /// <summary>
    /// Chooses the values that fill the body's format placeholders; digits in a name give the
    /// placeholder index, so Gems0Beans1 fills {0} with hard currency and {1} with soft currency.
    /// </summary>
    public enum Substitutions
    {
        None,
        Gems,
        Beans,
        Gems0Beans1,
        LevelNumber0Beans1,
        LevelNumber0Gems1
    }

    [SerializeField]
    [JsonProperty]
    private string m_name;
    [SerializeField]
    [JsonProperty]
    private EligibilityCondition[] m_conditions;
    [SerializeField]
    [NamedText]
    [JsonProperty]
    private string m_namedTextKey;
    [SerializeField]
    [JsonProperty]
    [NamedText]
    private string m_namedTextTitleKey;
    [SerializeField]
    [JsonProperty]
    private Substitutions m_namedTextSubstitutionType;
    [SerializeField]
    [JsonProperty]
    private int m_scheduleTimeInMinutes;
    /// <summary>
    /// Bits compared with other rules' masks; rules that share a bit exclude each other within one
    /// scheduling pass.
    /// </summary>
    [SerializeField]
    [JsonProperty]
    [ChannelMask]
    private int m_exclusivityMask;
    
    /// <summary>
    /// Formats the body with current save values; None leaves the text unformatted, so braces stay
    /// literal. Level numbers are shown one higher than CurrentLevel, so a stored 4 is shown as 5.
    /// </summary>
    public string GetResultingText()
    {
        var namedText = LanguageProvider.Instance.GetNamedTextImmediate(m_namedTextKey);

        switch (m_namedTextSubstitutionType)
        {
            case Substitutions.Beans:
            {
                namedText = string.Format(namedText, SaveData.Instance.StatusModel.SoftCurrency);
                break;
            }
            case Substitutions.Gems:
            {
                namedText = string.Format(namedText, SaveData.Instance.StatusModel.HardCurrency);
                break;
            }
            case Substitutions.Gems0Beans1:
            {
                namedText = string.Format(namedText, SaveData.Instance.StatusModel.HardCurrency, SaveData.Instance.StatusModel.SoftCurrency);
                break;
            }
            case Substitutions.LevelNumber0Beans1:
            {
                namedText = string.Format(namedText, SaveData.Instance.StatusModel.CurrentLevel + 1, SaveData.Instance.StatusModel.SoftCurrency);
                break;
            }
            case Substitutions.LevelNumber0Gems1:
            {
                namedText = string.Format(namedText, SaveData.Instance.StatusModel.CurrentLevel + 1, SaveData.Instance.StatusModel.HardCurrency);
                break;
            }
        }

        return namedText;
    }

    public string GetTitleText()
    {
        var namedText = LanguageProvider.Instance.GetNamedTextImmediate(m_namedTextTitleKey);
        return namedText;
    }

    public int GetFlags()
    {
        return m_exclusivityMask;
    }

    /// <summary>
    /// Marks the condition as success (used for == 0 frequency conditions).
    /// </summary>
    public void MarkConditionAsSuccess()
    {
        // Increments the frequency of every condition; unlike PassesAllConditions there is no null
        // check, and Array.ForEach throws on a null array.
        Array.ForEach(m_conditions, ec => ec.IncrementFrequency());
    }

    public bool PassesAllConditions()
    {
        // True when there are no conditions; &= calls GetIsValid on every condition, even after
        // one has failed.
        bool isValid = true;

        if (m_conditions != null)
        {
            foreach (var condition in m_conditions)
            {
                isValid &= condition.GetIsValid();
            }
        }

        return isValid;
    }

    public DateTime GetCurrentUtcTimeWithOffset()
    {
        // The delay is measured from the call time, which for the scheduler is the moment the app
        // is paused.
        return DateTime.UtcNow + TimeSpan.FromMinutes(m_scheduleTimeInMinutes);
    }
}
