/*
 * Shows its hierarchy only while the current area session has a level set, checking this every
 * frame. A click leaves that level set and loads the matching area's scene.
 */
using ZalviZo;
using UnityEngine;

public class BackToMainWorldButton : MonoBehaviour
{
    [ SerializeField ]
    private GameObject m_backToMainLevelSetHierarchy;

    [ SerializeField ]
    private tk2dUIItem m_mainButton;

    private void Start()
    {
        m_mainButton.OnClick += Click;
    }

    private void Update()
    {
        if ( string.IsNullOrEmpty( SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet() ) )
        {
            m_backToMainLevelSetHierarchy.SetActive( false );
        }
        else
        {
            m_backToMainLevelSetHierarchy.SetActive( true );
        }
    }

    private void Click()
    {
        AmplitudeAnalytics.Instance.ExitEventButtonClicked( SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet() );

        // This runs after the analytics call, which must still see the old level set. The area
        // index stored next is where the scene name below is read from.
        SessionData.Instance.GetCurrentAreaSessionData().SetCurrentLevelSetName( null );
        SessionData.Instance.GetCurrentAreaSessionData().SetAreaDefinitionIndex( AreaDataManager.Instance.GetAreaIndexForLevelSetProgress( null ) );

        GameFlowCoordinator.Instance.SetLoadingAlreadyVisitedArea();

        SceneTransitionManager.Instance.LoadScene( SessionData.Instance.GetCurrentAreaSessionData().GetCurrentlySelectedAreaDefinition().GetSceneName() );
    }
}
