/*
 * Hands out imp mesh copies whose UVs are shifted to one cell of an m_xImps by m_yImps texture
 * grid. It keeps one cached copy per source mesh per cell, so each variant is built only once.
 */
using System.Collections.Generic;
using ZalviZo;
using UnityEngine;

public class ImpCache : Singleton<ImpCache>
{
	private class CachedImp
	{
		public Dictionary<Mesh, Mesh> m_meshes = new Dictionary<Mesh, Mesh>();
	}

	[SerializeField] private int m_xImps;
	[SerializeField] private int m_yImps;

	private List<CachedImp> m_cachedImps = new List<CachedImp>();

	void Awake()
	{
		if (m_cachedImps.Count == 0)
		{
			for (var i = 0; i < (m_xImps * m_yImps); i++)
			{
				m_cachedImps.Add(new CachedImp());
			}
		}
	}

	public Mesh GetMeshFor(Mesh sourceMesh, int impRandSeed)
	{
		// A grid of zero or one cell needs no variants, so the source mesh is used as is.
		if ((m_xImps * m_yImps) <= 1)
		{
			return sourceMesh;
		}

		// Fills the cell list here too in case this runs before Awake.
		if (m_cachedImps.Count == 0)
		{
			for (var i = 0; i < (m_xImps * m_yImps); i++)
			{
				m_cachedImps.Add(new CachedImp());
			}
		}
		
		// For example, with a 2x2 grid a seed of 7 gives index 3, so xIndex 1 and yIndex 1, and
		// the offset is (0.5, -0.5).
		var index = impRandSeed % m_cachedImps.Count;
		var imp = m_cachedImps[index];
		Mesh mesh = null;
		imp.m_meshes.TryGetValue(sourceMesh, out mesh);
		if (mesh == null)
		{
			mesh = Instantiate(sourceMesh);
			var xIndex = index % m_xImps;
			var yIndex = index / m_xImps;
			var uvOffset = new Vector2(1f / m_xImps * xIndex, -(1f / m_yImps) * yIndex);
			var uvs = mesh.uv;
			for (var i = 0; i < uvs.Length; i++)
			{
				uvs[i] = uvs[i] + uvOffset;
			}
			mesh.uv = uvs;
			// Passing true frees the CPU-side copy, so the mesh can't be read from script
			// afterwards.
			mesh.UploadMeshData(true);
			
			imp.m_meshes[sourceMesh] = mesh;
		}
		
		return mesh;
	}
}
