/*
 * Shows a spellbook entry as locked, unlocked or super-unlocked, decided once in Start. The unlock
 * level for the referenced piece type comes from combo configuration. The player's next level
 * reaching it unlocks the entry, and a purchased super combo for that piece shows the super
 * cauldron instead.
 */
using UnityEngine;
using ZalviZo;

public class SpellbookItemDisplay : MonoBehaviour
{
	#region Enumerations

    private enum DisplayState
    {
        Locked, 
        Unlocked, 
        UnlockedSuper
    }

	#endregion

	#region Variables

    [SerializeField]
    GameObject m_lockedHierarchy;
    [SerializeField]
    GameObject m_unlockedHierarchy;
    [SerializeField]
    GameObject m_unlockedCauldron;
    [SerializeField]
    GameObject m_superCauldron;
    [SerializeField]
    tk2dTextMesh m_lockedText;
    [NamedText][SerializeField]
    string m_lockedNamedText;
    [SerializeField]
    PieceTypeReference m_pieceTypeRef;

    DisplayState m_displayState;
    int m_comboUnlockLevel;

    #endregion // Variables

	#region Methods
	#region Monobehaviour Callbacks

    void Start()
    {
        bool levelIsProceduallyGenerated;
        m_comboUnlockLevel = Configuration.Current.ComboConfig.GetComboUnlockLevelForPieceType(m_pieceTypeRef.Get(), out levelIsProceduallyGenerated);

        bool lockItem = false;
        // Despite its name, lockItem being true means the entry is unlocked. Example: CurrentLevel
        // 9 and unlock level 10 give 10 >= 10, so the entry is unlocked, while CurrentLevel 8
        // leaves it Locked.
        if ((ZalviZo.Singleton<SaveData>.Instance.StatusModel.CurrentLevel + 1) >= m_comboUnlockLevel)
        {
            lockItem = true;
        }

        if (lockItem)
        {
            if (ZalviZo.Singleton<SaveData>.Instance.BoostModel.GetHasPlayerPurchasedSuperCombo(m_pieceTypeRef.Get()))
            {
                m_displayState = DisplayState.UnlockedSuper;
            }
            else
            {
                m_displayState = DisplayState.Unlocked;
            }
        }
        else
        {
            m_displayState = DisplayState.Locked;
        }

        m_lockedHierarchy.SetActive(m_displayState == DisplayState.Locked);
        m_unlockedHierarchy.SetActive(!(m_displayState == DisplayState.Locked));
        
        if (m_displayState != DisplayState.Locked)
        {
            m_unlockedCauldron.SetActive(m_displayState == DisplayState.Unlocked);
            m_superCauldron.SetActive(m_displayState == DisplayState.UnlockedSuper);
        }
        else
        {
            // The localized locked text is used as a format string that receives the unlock level.
            m_lockedText.text = string.Format(ZalviZo.Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_lockedNamedText), m_comboUnlockLevel);
        }
    }

	#endregion // Monobehaviour Callbacks
	#endregion // Methods
}
