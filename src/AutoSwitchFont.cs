/*
 * On Awake, when the font switch reports it is needed, replaces the font of this object's
 * tk2dTextMesh, or of every one beneath it including inactive children, and applies the matching
 * rescale.
 */
using ZalviZo;
using UnityEngine;

public class AutoSwitchFont : MonoBehaviour {

    [SerializeField] private bool m_includeChildren;

    private void Awake() {
        if ( FontSelectionSwitch.Instance.SwitchRequired() ) {
            if ( m_includeChildren ) {
                foreach ( tk2dTextMesh textMesh in GetComponentsInChildren<tk2dTextMesh>( true ) ) {
                    // The original font is read before assignment because both the replacement
                    // font and its scale are looked up by the original.
                    tk2dFontData originalFontData = textMesh.font;
                    textMesh.font = Singleton<FontSelectionSwitch>.Instance.GetFontFor( originalFontData );
                    textMesh.SetRescale( Singleton<FontSelectionSwitch>.Instance.GetFontScaleFor( originalFontData ) );
                }
            }
            else {
                tk2dTextMesh textMesh = GetComponent<tk2dTextMesh>();
                tk2dFontData originalFontData = textMesh.font;
                textMesh.font = Singleton<FontSelectionSwitch>.Instance.GetFontFor( originalFontData );
                textMesh.SetRescale( Singleton<FontSelectionSwitch>.Instance.GetFontScaleFor( originalFontData ) );
            }
        }
    }
}
