/*
 * Shows a player's name in a text mesh. Assigning StatusModel writes the text at once and falls
 * back to a localised placeholder when the name is null. Start assigns the saved local player's
 * model when the flag is set.
 */
using UnityEngine;
using ZalviZo;
using LDResources.Save;

public class PlayerNameLabel : MonoBehaviour
{
    [SerializeField]
    private bool m_useLocalPlayerValue;
    [SerializeField]
    private tk2dTextMesh m_playerNameLabel;

    private PlayerStatusModel m_statusModel;

    public PlayerStatusModel StatusModel
    {
        set
        {
            // The label changes only on assignment, so later name changes in the model stay hidden
            // until StatusModel is set again.
            m_statusModel = value;

            string defaultPlayerName = Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate("team_screen_no_name");
            m_playerNameLabel.text = m_statusModel.PlayerName == null ? defaultPlayerName : m_statusModel.PlayerName;
        }

        get
        {
            return m_statusModel;
        }
    }

	// Use this for initialization
	private void Start ()
    {
        // The text mesh must be found before the local model is assigned, because the setter
        // writes to it.
        if (m_playerNameLabel == null)
        {
            m_playerNameLabel = GetComponent<tk2dTextMesh>();
        }

        if (m_useLocalPlayerValue)
        {
            StatusModel = Singleton<SaveData>.Instance.StatusModel;
        }
	}
}
