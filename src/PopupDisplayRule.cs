/*
 * Holds a popup prefab, the conditions for showing it and candidate named-text keys; the two show
 * flags are not JSON-serialized.
 */
using UnityEngine;
using ZalviZo;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class PopupDisplayRule
{
    [SerializeField]
    [JsonProperty]
    private PrefabReference m_popup;

    [SerializeField]
    [JsonProperty]
    private List<EligibilityCondition> m_conditions;

    [SerializeField]
    [JsonProperty]
    [NamedText]
    private List<string> m_namedText;

    [SerializeField]
    private bool m_showConditions;

    [SerializeField]
    private bool m_showNamedText;

    public GameObject GetPopup()
    {
        return (GameObject)m_popup;
    }

    public bool PassesAllConditions()
    {
        bool pass = true;

        foreach(EligibilityCondition condition in m_conditions)
        {
            // Every condition is evaluated even after one fails, and an empty list passes.
            pass &= condition.GetIsValid();
        }

        return pass;
    }

    public string GetNamedText()
    {
        // The upper bound is exclusive, so the index runs from 0 to Count-1, and the list needs at
        // least one entry.
        int index = UnityEngine.Random.Range(0, m_namedText.Count);
        return m_namedText[index];
    }
}
