/*
 * Keeps a UI object over the screen position of a world object and fades it by that object's world
 * z. It is fully opaque before m_alphaCutOffDistance, fades linearly up to m_maxDistance, and
 * beyond that is transparent with its colliders disabled. SetAlpha and EnableColliders remember
 * their last value and skip work when it has not changed.
 */
using UnityEngine;

public class TrackWorldToUISpace : MonoBehaviour
{
	[SerializeField] private float m_maxDistance;
	[SerializeField] private float m_alphaCutOffDistance;
	[SerializeField] private tk2dBaseSprite[] m_alphaRenderers;
	[SerializeField] private tk2dTextMesh[] m_alphaTextMeshes;
	[SerializeField] private MeshFilter[] m_alphaQuads;
	[SerializeField] private Collider[] m_colliders;
	[SerializeField] private ParticleSystem[] m_particleSystems;
	[SerializeField] private GameObject[] m_gameObjects;
	[SerializeField] private AnimationCurve m_scaleToDistanceCurve;
	[SerializeField] private Transform m_scaleNode;

	private GameObject m_toTrack;

	private Camera m_uiCamera;

	private Camera[] m_worldCamera;

	/// <summary>
	/// Starts true, so the first call asking to enable colliders does nothing.
	/// </summary>
	private bool m_collidersEnabled = true;

	/// <summary>
	/// No real alpha is -1, so the first SetAlpha call always applies.
	/// </summary>
	private float m_lastAlpha = -1;

	public void SetUp(GameObject track, Camera[] worldCam, Camera uiCam)
	{
		m_toTrack = track;
		m_worldCamera = worldCam;
		m_uiCamera = uiCam;
	}

	private Camera GetCurrentWorldCamera()
	{
		foreach (var cam in m_worldCamera)
		{
			// Only the camera's own active flag is checked. The first active camera in array order
			// wins, and the method returns null if none is active.
			if (cam.gameObject.activeSelf)
			{
				return cam;
			}
		}

		return null;
	}
	
	void LateUpdate()
	{
		if(m_toTrack != null)
		{
			var currentcam = GetCurrentWorldCamera();
			var trackedScreenPoint = currentcam.WorldToScreenPoint(m_toTrack.transform.position);

			// The ray origin from the UI camera gives the matching UI-space position; z is then
			// zeroed to place the object on the UI plane.
			var pointOnRayInUISpace = m_uiCamera.ScreenPointToRay(trackedScreenPoint);
			var spriteWorldPos = pointOnRayInUISpace.origin; 
			spriteWorldPos.z = 0;

			transform.position = spriteWorldPos;

			var toTrackPosZ = m_toTrack.transform.position.z;
			// For example, with a cutoff of 20 and a max of 40, z 30 gives 0.5, so alpha is 0.5.
			var scaleFactor = (toTrackPosZ - m_alphaCutOffDistance) / (m_maxDistance - m_alphaCutOffDistance);
			if(scaleFactor < 0)
			{
				SetAlpha(1);
				EnableColliders(true);
			}
			else if (scaleFactor < 1)
			{
				SetAlpha(1 - scaleFactor);
				EnableColliders(true);
			}
			else if (scaleFactor > 1)
			{
				SetAlpha(0);
				EnableColliders(false);
			}

			if(m_scaleNode != null)
			{
				// The curve is evaluated at the raw z, not at the fade factor.
				var scaleVal = m_scaleToDistanceCurve.Evaluate(toTrackPosZ);
				m_scaleNode.transform.localScale = Vector3.one * scaleVal;
			}
    	}
	}

	private void EnableColliders(bool enable)
	{
		if (enable != m_collidersEnabled)
		{
			m_collidersEnabled = enable;

			foreach (var col in m_colliders)
			{
				if (!enable)
				{
					ZalviZo.Singleton<InputLayerInterface>.Instance.DisableCollider(col);
				}
				else
				{
					ZalviZo.Singleton<InputLayerInterface>.Instance.EnableCollider(col);
				}
			}
		}
	}
	
	private void SetAlpha(float alpha)
	{
		if (m_lastAlpha != alpha)
		{
			foreach (var sprite in m_alphaRenderers)
			{
				if (sprite != null)
				{
					var spriteColor = sprite.color;
					spriteColor.a = alpha;
					sprite.color = spriteColor;
				}
			}

			foreach (var textMesh in m_alphaTextMeshes)
			{
				var color = textMesh.color;
				color.a = alpha;
				textMesh.color = color;
			}

			foreach (var quad in m_alphaQuads)
			{
				// MeshFilter.mesh gives this filter its own mesh instance, so the recolouring does
				// not touch the shared asset.
				var mesh = quad.mesh;
				var verticesLength = mesh.vertices.Length;
				var colorsArray = new Color[verticesLength];

				for (var i = 0; i < verticesLength; i++)
				{
					// Existing vertex colours are kept only when the mesh has more than one
					// colour; otherwise white is used.
					var meshColor = mesh.colors.Length > 1 ? mesh.colors[i] : Color.white;
					meshColor.a = alpha;
					colorsArray[i] = meshColor;
				}

				mesh.colors = colorsArray;
			}

			foreach (var particleSystem in m_particleSystems)
			{
				// Particles play above 0.3 alpha and stop at or below it, and only active ones are
				// touched.
				if (alpha > 0.3f)
				{
					if (particleSystem.gameObject.activeInHierarchy)
					{
						particleSystem.Play();
					}
				}
				else
				{
					if (particleSystem.gameObject.activeInHierarchy)
					{
						particleSystem.Stop();
					}
				}
			}

			foreach (var gameObject in m_gameObjects)
			{
				gameObject.SetActive(alpha > 0);
			}

			m_lastAlpha = alpha;
		}
	}
}
