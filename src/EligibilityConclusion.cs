/*
 * Picks a value by walking an ordered list of entries, each pairing a value with a set of
 * EligibilityCondition checks. It returns the value of the first entry whose checks all pass, or a
 * default if none do. The generic class and the int, PrefabReference and string classes repeat the
 * same fields and loop, each for a fixed value type. The string class adds GetExpiry, which finds
 * the same first passing entry and reports the earliest expiry among its conditions.
 * MemberSerialization.OptIn limits JSON to the [JsonProperty] fields, and [SerializeField] lets
 * Unity serialize the private ones.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// class that stores an ordered list of possible results, and a default value, that is returned 
/// when none of the eligibility conditions are met
/// </summary>
/// <typeparam name="T">type of the result value</typeparam>
[System.Serializable][JsonObject(MemberSerialization.OptIn)]
public class EligibilityConclusion<T>
{
    /// <summary>
    /// One candidate: m_value is chosen when every condition in m_eligibiltyConditions holds, and a
    /// null or empty array counts as always holding.
    /// </summary>
    [System.Serializable]
    public class EligibilityAndValue
    {
        [SerializeField][JsonProperty]public T m_value;
        [SerializeField][JsonProperty]public EligibilityCondition[] m_eligibiltyConditions;
    }
    
    /// <summary>
    /// Order matters: entries are tried front to back and the first passing one wins, so an entry
    /// placed after an unconditional one is never reached.
    /// </summary>
    [SerializeField][JsonProperty] private EligibilityAndValue[] m_listOfResults;
    /// <summary>
    /// Returned when m_listOfResults is null or empty, or when no entry passes; SetDefault replaces
    /// it.
    /// </summary>
    [SerializeField][JsonProperty] private T m_default;
    
    
    public void SetDefault(T defaultVal)
    {
        m_default = defaultVal;
    }
    
    /// <summary>
    /// iterates over the possible results until a results eligibilty conditions are satisfied, if no results condition are satisfied then the default value is returned
    /// </summary>
    /// <returns>formalised result</returns>
    public T GetValue()
    {
       // Example: entries A (one failing condition) and B (no conditions) with default D give B;
       // with only A the result is D.
       T res = m_default;

        if (m_listOfResults != null)
        {
            foreach (EligibilityAndValue item in m_listOfResults)
            {
                bool eligibilitySatisfied = true;

                if (item.m_eligibiltyConditions != null)
                {
                    foreach (EligibilityCondition item2 in item.m_eligibiltyConditions)
                    {
                        // &= does not short-circuit, so GetIsValid runs on every condition of the
                        // entry even after one has failed.
                        eligibilitySatisfied &= item2.GetIsValid();
                    }
                }

                if (eligibilitySatisfied)
                {
                    res = item.m_value;
                    break;
                }
            }
        }

        return res;
    }
}


[System.Serializable][JsonObject(MemberSerialization.OptIn)]
public class EligibilityConclusionInt
{
    [System.Serializable]
    public class EligibilityAndValue
    {
        [SerializeField][JsonProperty]public int m_value;
        [SerializeField][JsonProperty]public EligibilityCondition[] m_eligibiltyConditions;
    }
    
    [SerializeField][JsonProperty] private EligibilityAndValue[] m_listOfResults;
    [SerializeField][JsonProperty] private int m_default;
    
    
    public void SetDefault(int defaultVal)
    {
        m_default = defaultVal;
    }
    
    /// <summary>
    /// iterates over the possible results until a results eligibilty conditions are satisfied, if no results condition are satisfied then the default value is returned
    /// </summary>
    /// <returns>formalised result</returns>
    public int GetValue()
    {
        // Same first-match walk as the generic GetValue; an int default that was never set or
        // deserialized is 0.
        int res = m_default;

        if (m_listOfResults != null)
        {
            foreach (EligibilityAndValue item in m_listOfResults)
            {
                bool eligibilitySatisfied = true;

                if (item.m_eligibiltyConditions != null)
                {
                    foreach (EligibilityCondition item2 in item.m_eligibiltyConditions)
                    {
                        eligibilitySatisfied &= item2.GetIsValid();
                    }
                }

                if (eligibilitySatisfied)
                {
                    res = item.m_value;
                    break;
                }
            }
        }

        return res;
    }
}




[System.Serializable][JsonObject(MemberSerialization.OptIn)]
public class EligibilityConclusionPrefabReference
{
    [System.Serializable]
    public class EligibilityAndValue
    {
        [SerializeField][JsonProperty]public PrefabReference m_value;
        [SerializeField][JsonProperty]public EligibilityCondition[] m_eligibiltyConditions;
    }
    
    [SerializeField][JsonProperty] private EligibilityAndValue[] m_listOfResults;
    [SerializeField][JsonProperty] private PrefabReference m_default;
    
    
    public void SetDefault(PrefabReference defaultVal)
    {
        m_default = defaultVal;
    }
    
    /// <summary>
    /// iterates over the possible results until a results eligibilty conditions are satisfied, if no results condition are satisfied then the default value is returned
    /// </summary>
    /// <returns>formalised result</returns>
    public PrefabReference GetValue()
    {
        // Same walk; when nothing passes, the result is m_default as deserialized or as passed to
        // SetDefault.
        PrefabReference res = m_default;

        if (m_listOfResults != null)
        {
            foreach (EligibilityAndValue item in m_listOfResults)
            {
                bool eligibilitySatisfied = true;

                if (item.m_eligibiltyConditions != null)
                {
                    foreach (EligibilityCondition item2 in item.m_eligibiltyConditions)
                    {
                        eligibilitySatisfied &= item2.GetIsValid();
                    }
                }

                if (eligibilitySatisfied)
                {
                    res = item.m_value;
                    break;
                }
            }
        }

        return res;
    }
}



[System.Serializable][JsonObject(MemberSerialization.OptIn)]
public class EligibilityConclusionString
{
    [System.Serializable]
    public class EligibilityAndValue
    {
        [SerializeField][JsonProperty]public string m_value;
        [SerializeField][JsonProperty]public EligibilityCondition[] m_eligibiltyConditions;
    }
    
    [SerializeField][JsonProperty] private EligibilityAndValue[] m_listOfResults;
    [SerializeField][JsonProperty] private string m_default;
    
    
    public void SetDefault(string defaultVal)
    {
        m_default = defaultVal;
    }
    
    /// <summary>
    /// iterates over the possible results until a results eligibilty conditions are satisfied, if no results condition are satisfied then the default value is returned
    /// </summary>
    /// <returns>formalised result</returns>
    public string GetValue()
    {
        // Same walk; when nothing passes, the stored default string is returned as it is, which
        // may be null.
        string res = m_default;

        if (m_listOfResults != null)
        {
            foreach (EligibilityAndValue item in m_listOfResults)
            {
                bool eligibilitySatisfied = true;

                if (item.m_eligibiltyConditions != null)
                {
                    foreach (EligibilityCondition item2 in item.m_eligibiltyConditions)
                    {
                        eligibilitySatisfied &= item2.GetIsValid();
                    }
                }

                if (eligibilitySatisfied)
                {
                    res = item.m_value;
                    break;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Returns the earliest expiry among the conditions of the first passing entry. It returns null
    /// when nothing passes, when the list is null, or when none of that entry's conditions has an
    /// expiry. The conditions are evaluated again here, so this entry matches the one GetValue
    /// picked only if their validity has not changed between the two calls.
    /// </summary>
    public DateTime? GetExpiry()
    {
        DateTime? res = null;
        
        if (m_listOfResults != null)
        {
            foreach (EligibilityAndValue item in m_listOfResults)
            {
                bool eligibilitySatisfied = true;

                if (item.m_eligibiltyConditions != null)
                {
                    foreach (EligibilityCondition item2 in item.m_eligibiltyConditions)
                    {
                        eligibilitySatisfied &= item2.GetIsValid();
                    }
                }

                if (eligibilitySatisfied)
                {
                    // Conditions that return no expiry are skipped, so the minimum covers only
                    // those that have a value.
                    if (item.m_eligibiltyConditions != null)
                    {
                        foreach (EligibilityCondition item2 in item.m_eligibiltyConditions)
                        {
                            DateTime? conditionExpiry = item2.GetEligibilityExpiry();

                            if (conditionExpiry.HasValue)
                            {
                                if (!res.HasValue)
                                {
                                    res = conditionExpiry;
                                }
                                else if (conditionExpiry.Value < res.Value)
                                {
                                    res = conditionExpiry;
                                }
                            }
                        }
                    }
                    // A passing entry ends the search even when it yields no expiry, so expiries
                    // on later entries are never considered.
                    break;
                }
            }
        }

        return res;
    }
}
