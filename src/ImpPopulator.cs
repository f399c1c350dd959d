/*
 * Builds every imp in Awake. Each spawn area gets GetMaxImps imps, and each imp is made of a nav
 * root, a display avatar, and a tap handler placed under the UI content holder, all wired
 * together. Start waits for save data and for any new-area sequence to finish. It then hands the
 * saved tappable-imp count to a random set of imps outside darkness. IsAreaInDarkness is shared
 * with ImpDisplayBehaviour, which uses it to hide avatars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZalviZo;
using UnityEngine;
using Random = UnityEngine.Random;

public class ImpPopulator : MonoBehaviour 
{
	[SerializeField] private GameObject m_impRootPrefab;

	[SerializeField] private GameObject m_impAvatarPrefab;
	[SerializeField] private GameObject m_impTapHandlerPrefab;
	[SerializeField] private Transform m_mapOffsetNode;
	[SerializeField] private MapCurve m_mapCurve;
	[SerializeField] private Transform m_mapUIContentHolderTransform;

	[SerializeField] private Camera[] m_3dCameras;
	[SerializeField] private Camera m_uiCamera;

	private ImpSpawnArea[] m_spawnAreas;

	private int m_currentNumberOfTappableImps;
	private List<ImpTapHandler> m_allImpTapHandlers = new List<ImpTapHandler>();

	private void Awake()
	{
		m_spawnAreas = GetComponentsInChildren<ImpSpawnArea>(true);
		foreach (var isa in m_spawnAreas)
		{
		   for (int i = 0; i < isa.GetMaxImps(); i++)
		   {
				var impRoot = Instantiate(m_impRootPrefab);
				// After parenting, scale and position are reset so the root sits at the area's
				// origin.
				impRoot.transform.parent = isa.transform;
				impRoot.transform.localScale = Vector3.one;
				impRoot.transform.localPosition = Vector3.zero;

				var impNav = impRoot.GetComponent<ImpNavBehaviour>();
				impNav.SetUp(isa);
	 
				var impAvatar = Instantiate(m_impAvatarPrefab);
				impAvatar.transform.parent = isa.transform;
				impAvatar.transform.localScale = Vector3.one;

				// For example, with GetMaxMovingImps of 2, only imps 0 and 1 of each area may
				// walk.
				var isAllowedToMove = i < isa.GetMaxMovingImps();
				var impDisplayBehaviour = impAvatar.GetComponent<ImpDisplayBehaviour>();
				impDisplayBehaviour.SetUp(impRoot.GetComponent<ImpNavBehaviour>(), isa, m_mapOffsetNode, m_mapCurve.GetCurveOffset(), m_mapCurve.GetCurveAmount(), this, isAllowedToMove);

				var impTap = m_impTapHandlerPrefab.InstantiateUnderWithIdentityTransforms(m_mapUIContentHolderTransform);
				var impTapHandler = impTap.GetComponent<ImpTapHandler>();
				impTapHandler.SetUp(impDisplayBehaviour, isa, impAvatar, m_3dCameras, m_uiCamera);
				m_allImpTapHandlers.Add(impTapHandler);
			}
		}
	}

	private IEnumerator Start()
	{
		while ( !SaveData.Instance.Initialised )
		{
			yield return null;
		}

		if (!GameFlowCoordinator.Instance.ShouldShowNewAreaSequence())
		{
			// Waits one more frame before refreshing.
			yield return null;
		   	RefreshTappableImps();
		}
		else
		{
			// Dont want to see behind sequence so just wait until its finished
			while (MapSequenceController.Instance.IsShowingSequence)
			{
				yield return null;
			}

			RefreshTappableImps();
		}
	}

	private void RefreshTappableImps()
	{
		var allImpsAllowedToBeTappable = new List<ImpTapHandler>();
		for (var i = 0; i < m_allImpTapHandlers.Count; i++)
		{
			var impTapHandler = m_allImpTapHandlers[i];
			// Every handler is first made untappable; only those outside darkness become
			// candidates.
			impTapHandler.SetTappable(false);

			if (!IsAreaInDarkness(impTapHandler.GetSpawnArea().transform))
			{
				allImpsAllowedToBeTappable.Add(impTapHandler);
			}
		}

		// Randomise the list
		for (var i = 0; i < allImpsAllowedToBeTappable.Count; i++)
		{
			var temp = allImpsAllowedToBeTappable[i];
			var randomIndex = Random.Range(i, allImpsAllowedToBeTappable.Count);
			allImpsAllowedToBeTappable[i] = allImpsAllowedToBeTappable[randomIndex];
			allImpsAllowedToBeTappable[randomIndex] = temp;
		}
		
		// Give away a number equal to the number of tappable imps to begin with
		for (var i = 0; i < allImpsAllowedToBeTappable.Count; i++)
		{
			// The counter is not reset here. For example, with a saved count of 3 and 5
			// candidates, the first 3 shuffled candidates become tappable.
			if (m_currentNumberOfTappableImps < SaveData.Instance.BoostModel.TappableImps)
			{
				allImpsAllowedToBeTappable[i].SetTappable(true);
				m_currentNumberOfTappableImps++;
			}
			else
			{
				break;
			}
		}
	}

	public bool IsAreaInDarkness(Transform t)
	{
		var mapCameraOffsetPosition = m_mapCurve.GetDarknessDistance();
		// A transform is lit only when its z is below the darkness distance. For example, with a
		// distance of 50, z 49.9 is lit and z 50 is dark.
		if (t.position.z < mapCameraOffsetPosition)
		{
			return false;
		}

		return true;
	}
}
