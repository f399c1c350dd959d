/*
 * Fills an optional text mesh with the localised text of one named-text key chosen at random from
 * the rule.
 */
using UnityEngine;
using ZalviZo;

public class PopupRuleDisplayer : MonoBehaviour
{
    [SerializeField]
    private tk2dTextMesh m_optionalTextMesh;

    public void Setup(PopupDisplayRule rule)
    {
        if(m_optionalTextMesh != null)
        {
            string namedText = LanguageProvider.Instance.GetNamedTextImmediate(rule.GetNamedText());
            m_optionalTextMesh.text = namedText;
        }
    }
}
