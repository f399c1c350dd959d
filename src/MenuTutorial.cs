using System;
using UnityEngine;

/// <summary>
/// A scripted menu tutorial: an id, saved once the tutorial has been seen, and the list of actions
/// MenuTutorialRunner plays in order. Each action reads only the fields its kind needs.
/// </summary>
public class MenuTutorial : ScriptableObject
{
    public enum MenuTutorialActions
    {
        WaitForButtonPress,
        ShowTutorialText,
        HideCharacter,
        Wait,
        GiveReward,
        PointAtElement,
        StopPointing,
        BailIfNamedPermanentPurchased,
        ShowShopScreen,
        ReturnToPreGamePopup,
        WaitForNoPopup,
        DismissCurrentPopup,
        ForceLockUI,
        ForceUnlockUI,
        ScrollShopToPackId
    }

    [Serializable]
    public class MenuAction
    {
        public MenuTutorialActions m_action;

        /// <summary>The highlightable element's name, for the button press and pointing actions.</summary>
        public string m_uiElementTarget;

        /// <summary>Named text keys, one line of the character's speech each.</summary>
        public string[] m_textKeys;

        /// <summary>When set, the last line also waits for the continue button and then hides the character.</summary>
        public bool m_useContinueButton;

        /// <summary>Where the character stands while speaking, for each screen orientation.</summary>
        public Vector3 m_characterLandscapePosition;
        public Vector3 m_characterPortraitPosition;

        /// <summary>In seconds.</summary>
        public float m_waitTime;

        public PlayerReward m_rewardToGive;

        /// <summary>The id of the permanent upgrade whose purchase ends the tutorial early.</summary>
        public string m_permanentToCheckFor;

        /// <summary>The shop pack the shop scrolls to.</summary>
        public string m_packId;
    }

    [SerializeField]
    private string m_tutorialId = null;

    [SerializeField]
    private MenuAction[] m_menuActions = null;

    public string GetId()
    {
        return m_tutorialId;
    }

    public MenuAction[] GetMenuActions()
    {
        return m_menuActions;
    }
}
