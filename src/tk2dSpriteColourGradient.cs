/*
 * Colours a sprite mesh's vertices from a Gradient by vertical position, and also runs in the
 * editor. Start applies the serialized gradient unless a mesh was already coloured. SetGradient
 * takes either a Gradient, where null falls back to the serialized one, or two colours, which
 * become an opaque two-key gradient.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tk2dSpriteColourGradient : MonoBehaviour 
{
	[SerializeField]
	private Gradient m_gradient;

	private bool m_gradientSet;

	private void Start()
	{
		if (!m_gradientSet)
		{
			SetGradient(m_gradient);
		}
	}
		
	public void SetGradient(Gradient gradient)
	{
		if (gradient == null)
		{
			SetMeshColors(m_gradient);
		}
		else
		{
			SetMeshColors(gradient);
		}
	}
	
	public void SetGradient(Color color1, Color color2)
	{
		Gradient g = new Gradient();
		
		GradientColorKey [] colorKeys = new GradientColorKey[2];
		colorKeys[0] = new GradientColorKey(color1, 0.0f);		
		GradientAlphaKey [] alphaKeys = new GradientAlphaKey[2];
		alphaKeys[0] = new GradientAlphaKey(1.0f, 0.0f);
	
		colorKeys[1] = new GradientColorKey(color2, 1.0f);
		alphaKeys[1] = new GradientAlphaKey(1.0f, 1.0f);
		
		g.SetKeys(colorKeys, alphaKeys);
		
		SetMeshColors(g);
	}
	
	private void SetMeshColors(Gradient gradient)
	{
		Mesh mesh = gameObject.GetComponent<MeshFilter>().sharedMesh;
	
		if (mesh != null)
		{
			Vector3 [] meshVerts = mesh.vertices;
			Color [] meshCols = new Color[meshVerts.Length];
			for (int i = 0; i < meshVerts.Length; ++i)
			{
				// Maps y onto 0 to 1 from top to bottom for a mesh centred on its origin. A vertex
				// at half the height above the origin gives 0, and one at half the height below
				// gives 1.
				float evalProp = 0.5f - (meshVerts[i].y / mesh.bounds.size.y);
				meshCols[i] = gradient.Evaluate(evalProp);
			}
			
			mesh.colors = meshCols;
			
			m_gradientSet = true;
		}
	}
}
