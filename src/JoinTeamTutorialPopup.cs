/*
 * Tutorial popup whose button dismisses it and then asks the team screen controller to open
 * asynchronously.
 */
using ZalviZo;
using UnityEngine;

public class JoinTeamTutorialPopup : MonoBehaviour
{
    [SerializeField]
    private UIPopUp m_popup;

    [SerializeField]
    private tk2dUIItem m_uiItem;

    private void Start()
    {
        m_uiItem.OnClick += DoJoinTeam;
    }

    private void DoJoinTeam()
    {
        m_popup.DismissPopup();

        Singleton<ShowTeamScreenController>.Instance.TryOpenAsync();
    }
}
