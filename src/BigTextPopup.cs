using UnityEngine;

/// <summary>
/// Popup that shows the whole of a big-text server message: its title and body in the player's
/// language. The popup's own dismiss buttons close it.
/// </summary>
public class BigTextPopup : MonoBehaviour
{
    [SerializeField]
    private tk2dTextMesh m_titleTextMesh = null;

    [SerializeField]
    private tk2dTextMesh m_bodyTextMesh = null;

    public void Setup(BigTextData bigTextData)
    {
        m_titleTextMesh.text = bigTextData.TitleText;
        m_bodyTextMesh.text = bigTextData.BodyText;
    }
}
