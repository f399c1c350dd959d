/*
 * Turns the Escape key, which Unity also raises for the Android back button, into a click on this
 * object's tk2dUIItem. The click happens only while the item, its collider and the UI camera found
 * for the object's layer are all enabled and active.
 */
using UnityEngine;

[RequireComponent( typeof( tk2dUIItem ) )]
public class AndroidBackButtonShortcut : MonoBehaviour {

    private tk2dUIItem m_uiItem;
    private Collider m_collider;
    private tk2dUICamera m_uiCamera;

    private void Awake() {
        m_uiItem = GetComponent<tk2dUIItem>();
        m_collider = GetComponent<Collider>();
        tk2dCamera tk2dCamera = tk2dCamera.CameraForLayer( gameObject.layer );
        m_uiCamera = tk2dCamera.GetComponent<tk2dUICamera>();
    }

    private void Update() {
        if ( Input.GetKeyDown( KeyCode.Escape ) ) {
            if ( m_uiItem != null && m_collider != null && m_uiItem.enabled && m_collider.enabled && m_uiItem.gameObject.activeInHierarchy && m_uiCamera != null && m_uiCamera.enabled && m_uiCamera.gameObject.activeInHierarchy ) {
                m_uiItem.SimulateClick();
            }
        }
    }
}
