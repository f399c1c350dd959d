/*
 * Gives each listed mesh filter its own mesh copy, then every frame moves that copy's bounds to a
 * unit box around a point halfway between the world camera's near and far planes along its view
 * direction, so the bounds used for visibility tests sit in front of the camera.
 */
using UnityEngine;

public class DisableCullingOnMesh : MonoBehaviour {
	[SerializeField] private MeshFilter[] m_meshesToDisable;

	void Start () 
	{
		foreach (var meshFilter in m_meshesToDisable)
		{
			// Copies the mesh so that changing its bounds leaves the shared asset and other users
			// of it untouched.
			meshFilter.sharedMesh = Instantiate(meshFilter.sharedMesh);
		}

		Update();
	}

	void Update () 
	{
		var cam = ZalviZo.Singleton<WorldCameraFinder>.Instance.GetCamera();
		var camPos = cam.transform.position;
		var camDir = Vector3.Normalize(cam.transform.forward);
		var camDistance = (cam.farClipPlane - cam.nearClipPlane) / 2 + cam.nearClipPlane;
		var desiredPos = camPos + camDir * camDistance;

		foreach (var meshFilter in m_meshesToDisable)
		{
			var localPos = meshFilter.transform.InverseTransformPoint(desiredPos);
			localPos = localPos - meshFilter.transform.position.z * camDir * 0.1f;
			var mesh = meshFilter.sharedMesh;
			mesh.bounds = new Bounds(localPos, Vector3.one);
		}
	}
}
