using UnityEngine;

/// <summary>
/// The tutorial character and its speech bubble. The character stands at one of two positions,
/// chosen by whether the screen is wider than it is tall.
/// </summary>
public class CharacterDisplayController : MonoBehaviour
{
    [SerializeField]
    private GameObject[] m_characters;
    [SerializeField]
    private Transform m_characterRoot;
    [SerializeField]
    private tk2dTextMesh m_speechText;
    [SerializeField]
    private GameObject m_continueButtonHierarchy;

    /// <summary>
    /// Shows the character, with the continue button when the line waits for it.
    /// </summary>
    public void ShowCharacter(bool showContinueButton, Vector3 landscapePosition, Vector3 portraitPosition)
    {
        PlaceCharacter(landscapePosition, portraitPosition);
        if (m_characters.Length > 0)
        {
            m_characters[0].SetActive(true);
        }
        m_continueButtonHierarchy.SetActive(showContinueButton);
    }

    public void SetText(string text, Vector3 landscapePosition, Vector3 portraitPosition)
    {
        PlaceCharacter(landscapePosition, portraitPosition);
        m_speechText.text = text;
        m_speechText.Commit();
    }

    public void ClearText()
    {
        m_speechText.text = string.Empty;
        m_speechText.Commit();
    }

    public void HideAllCharacters()
    {
        foreach (GameObject character in m_characters)
        {
            character.SetActive(false);
        }
        m_continueButtonHierarchy.SetActive(false);
    }

    private void PlaceCharacter(Vector3 landscapePosition, Vector3 portraitPosition)
    {
        m_characterRoot.localPosition = Screen.width > Screen.height ? landscapePosition : portraitPosition;
    }
}
