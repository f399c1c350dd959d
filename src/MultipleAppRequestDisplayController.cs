/*
 * Fills a panel summarising received life requests. The portrait control gets each distinct sender
 * id once, and the text is a localized template chosen by how many requests there are.
 */
using System.Collections.Generic;
using ZalviZo;
using UnityEngine;

public class MultipleAppRequestDisplayController : MonoBehaviour {

    // --- INSPECTOR ---
    [NamedText][SerializeField] private string m_singleLifeNamedText;
    [NamedText][SerializeField] private string m_twoLivesNamedText;
    [NamedText][SerializeField] private string m_moreLivesNamedText;
    [SerializeField] private tk2dTextMesh m_textMesh;
    [SerializeField] private FacebookPortraitController m_fbProfilePictureControl;

    // --- METHODS ---
    public void Refresh( List<FacebookAppRequest> allRequests ) {

        // An empty list leaves the portrait and text as they were.
        if ( allRequests.Count > 0 ) {

            // Refresh the picture
            var friendIds = new List<string>();
            foreach ( var req in allRequests ) {
                if ( !friendIds.Contains( req.from.id ) ) {
                    friendIds.Add( req.from.id );
                }
            }
            m_fbProfilePictureControl.SetFriends( friendIds.ToArray() );

            // Refresh the text
            RefreshText( allRequests );
        }
    }

    private void RefreshText( List<FacebookAppRequest> requests ) {

        string displayString;
        // The template is chosen by request count, not by distinct senders, and each name is cut
        // to the part before its first space.
        if ( requests.Count == 1 ) {
            // A name without a space is used whole.
            var fromName = requests[0].from.name.Split( ' ' )[0];
            displayString = LanguageProvider.Instance.GetNamedTextImmediate( m_singleLifeNamedText );
            displayString = string.Format( displayString, fromName );
        } else if ( requests.Count == 2 ) {
            var fromNameOne = requests[0].from.name.Split( ' ' )[0];
            var fromNameTwo = requests[1].from.name.Split( ' ' )[0];
            displayString = LanguageProvider.Instance.GetNamedTextImmediate( m_twoLivesNamedText );
            displayString = string.Format( displayString, fromNameOne, fromNameTwo );
        } else {
            var fromName = requests[0].from.name.Split( ' ' )[0];
            // Worked case: five requests give the more-lives template the first sender's first
            // name and 4 as the count of others.
            int otherCount = requests.Count - 1;
            displayString = LanguageProvider.Instance.GetNamedTextImmediate( m_moreLivesNamedText );
            displayString = string.Format( displayString, fromName, otherCount );
        }
        m_textMesh.text = displayString;
    }
}
