/*
 * Picks a popup for a game event from the configured rules and displays it, handing the rule to a
 * PopupRuleDisplayer on the popup once it starts.
 */
using UnityEngine;
using ZalviZo;
using System.Collections.Generic;

public class PopupRuleDisplayController : Singleton<PopupRuleDisplayController>
{
    public bool TryShowPopup(GameEventType ruleType)
    {
        List<PopupDisplayRule> rules = GetRules(ruleType);
        if (rules == null)
        {
            return false;
        }

        foreach(PopupDisplayRule rule in rules)
        {
            // Rules are tried in list order, and only the first one that passes and has a prefab
            // is shown.
            if (rule.PassesAllConditions() && rule.GetPopup() != null)
            {
                UIPopupData params_ = new UIPopupData();
                params_.PopupStartCallback = (UIPopUp popup) =>
                {
                    PopupRuleDisplayer ruleDisplayer = popup.GetComponent<PopupRuleDisplayer>();
                    if(ruleDisplayer != null)
                    {
                        ruleDisplayer.Setup(rule);
                    }
                };
                UIPopupManager.Instance.DisplayPopup(rule.GetPopup(), params_);
                return true;
            }
        }

        return false;
    }

    private List<PopupDisplayRule> GetRules(GameEventType ruleType)
    {
        List<PopupDisplayRule> rules = null;
        // An event type with no entry leaves rules null, which TryShowPopup reports as false.
        Configuration.Current.PopupDisplayRulesDictionary.TryGetValue(ruleType, out rules);
        return rules;
    }
}
