/*
 * Builds the mini map when it starts. Start groups friends by the main-set area that holds their
 * current level. It then instantiates one section per area, using a separate prefab for area 0,
 * initialises each AreaNode and hands over that area's friends. After laying out the grid and
 * measuring content, it waits a frame and scrolls toward the current area. GoToAreaDefinition
 * closes the popup and, unless that area of the main set is already current, loads the chosen
 * area's scene.
 */
using ZalviZo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniMapPopulator : MonoBehaviour {
	[SerializeField]
	private Transform m_contentPosition;
	[SerializeField]
	private LayoutGrid m_layoutGrid;
	[SerializeField]
	private GameObject m_miniMapSectionPrefab;
	[SerializeField]
	private GameObject m_miniMapFirstSectionPrefab;
	[SerializeField]
	private tk2dUIScrollableArea m_scrollableArea;

	private IEnumerator Start() {
		Dictionary<int, List<PlayerStatusModel>> friendsByAreaIndex = new Dictionary<int, List<PlayerStatusModel>>();
		AllAreaData mainLevelSet = AreaDataManager.Instance.GetAllAreaData( null );

		if( FriendData.Instance.GetAllFriends() != null ) {
			foreach( PlayerStatusModel friendStatusModel in FriendData.Instance.GetAllFriends() ) {
				int areaIndex = mainLevelSet.GetAreaIndexFor( friendStatusModel.CurrentLevel );
				// Areas with no friends get no entry, and the loop below then skips DisplayFriends
				// for them.
				if( !friendsByAreaIndex.ContainsKey( areaIndex ) )
					friendsByAreaIndex.Add( areaIndex, new List<PlayerStatusModel>() );

				friendsByAreaIndex[ areaIndex ].Add( friendStatusModel );
			}
		}

		int numAreas = mainLevelSet.GetNumAreas();

		// Sections are created from the highest area index down, so area 0's section is
		// instantiated last.
		for( int i = numAreas - 1; i >= 0; i-- ) {
			GameObject prefab = ( i == 0 ) ? m_miniMapFirstSectionPrefab : m_miniMapSectionPrefab;
			GameObject instantiated = ZalviZo.SpawningHelpers.InstantiateUnderWithIdentityTransforms( prefab,
																								  m_contentPosition );
			AreaNode node = instantiated.GetComponent<AreaNode>();
			node.Initialise( i, this, m_scrollableArea );
			if( friendsByAreaIndex.ContainsKey( i ) && ( friendsByAreaIndex[ i ] != null ) )
				node.DisplayFriends( friendsByAreaIndex[ i ] );
		}
		m_layoutGrid.RepositionChildren();
		m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
		yield return null;
		// With 4 areas and current index 1, the value is 1 - 1/4 = 0.75. Index 0 gives 1.0.
		float value = 1.0f - ( (float)SessionData.Instance.GetCurrentAreaSessionData().GetAreaDefinitionIndex() / (float)numAreas );
		m_scrollableArea.Value = value;
	}

	public void GoToAreaDefinition( int areaIndex ) {
		// Choosing the area already shown in the main set only closes the popup.
		if( string.IsNullOrEmpty( SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet() ) &&
			( SessionData.Instance.GetCurrentAreaSessionData().GetAreaDefinitionIndex() == areaIndex ) ) {
			GetComponent<UIPopUp>().DismissPopup();
			return;
		}

		GetComponent<UIPopUp>().DismissPopup();
		SessionData.Instance.GetCurrentAreaSessionData().SetAreaDefinitionIndex( areaIndex );
		// Clearing the level set name together with the new area index selects that area of the
		// main set before the scene loads.
		SessionData.Instance.GetCurrentAreaSessionData().SetCurrentLevelSetName( null ); // go back to main level set
		GameFlowCoordinator.Instance.SetLoadingAlreadyVisitedArea();

		SceneTransitionManager.Instance.LoadScene( SessionData.Instance.GetCurrentAreaSessionData().GetCurrentlySelectedAreaDefinition().GetSceneName() );
	}
}
