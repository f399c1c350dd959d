/*
 * Hands out stencil reference indices and cloned materials, so adjacent bottles render with
 * different stencil values. Awake makes 16 clones of each of four source materials, with _Ref 1 to
 * 16 stored at list positions 0 to 15. GetRefIndex turns a grid cell into 0–3 from the x and y
 * parity, adding 4 if that cell (modulo 8) was already claimed. Update clears the claims, so
 * claims made in a LateUpdate last until the next frame's Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class StencilValueHolder : ZalviZo.Singleton<StencilValueHolder>
{
    [SerializeField]
    private Material m_sourceMaterialStencil;
    [SerializeField]
    private Material m_sourceMaterialLiquid;
    [SerializeField]
    private Material m_sourceMaterialLiquidComplex;
    [SerializeField]
    private Material m_bubbleMaterial;

    List<Material> m_clonedMaterialsStencil = new List<Material>();
    List<Material> m_clonedMaterialsLiquid = new List<Material>();
    List<Material> m_clonedMaterialsLiquidComplex = new List<Material>();
    List<Material> m_clonedBubblesMaterials = new List<Material>();

    /// <summary>
    /// Claim flags per grid cell modulo 8; set by GetRefIndex and reset in Update.
    /// </summary>
    bool[,] m_usedGrids = new bool[8, 8];

    void Awake()
    {
        for (int i = 1; i < 17; ++i)
        {
            Material mat = Instantiate(m_sourceMaterialLiquid) as Material;
            mat.SetInt("_Ref", i);
            mat.name = "LiquidSimple" + i;
            m_clonedMaterialsLiquid.Add(mat);

            mat = Instantiate(m_sourceMaterialStencil) as Material;
            mat.SetInt("_Ref", i);
            mat.name = "Stencil" + i;
            m_clonedMaterialsStencil.Add(mat);

            mat = Instantiate(m_sourceMaterialLiquidComplex) as Material;
            mat.SetInt("_Ref", i);
            mat.name = "LiquidComplex" + i;
            m_clonedMaterialsLiquidComplex.Add(mat);

            mat = Instantiate(m_bubbleMaterial) as Material;
            mat.SetInt("_Ref", i);
            mat.name = "Bubbles" + i;
            m_clonedBubblesMaterials.Add(mat);
        }
    }

    /// <summary>
    /// Example: gridX 101 and gridY 102 give cell (5,6) and parity 1 + 0*2 = 1. A second claim on
    /// that cell in the same frame gets 5, and so do any later claims. Results always fall within
    /// 0–7.
    /// </summary>
    public int GetRefIndex(int gridX, int gridY)
    {
        // Abs folds negative grid values into 0–7 before they index the claim array.
        int xxx = Mathf.Abs(gridX % 8);
        int yyy = Mathf.Abs(gridY % 8);
        int index = (xxx + 128) % 2 + (yyy + 128) % 2 * 2;

        if (m_usedGrids[xxx, yyy])
        {
            index += 4;
        }

        m_usedGrids[xxx, yyy] = true;

        return index;
    }

    void Update()
    {
        for (int i = 0; i < 8; ++i)
        {
            for (int j = 0; j < 8; ++j)
            {
                m_usedGrids[i, j] = false;
            }
        }
    }

    /// <summary>
    /// A refIndex of n returns the clone whose _Ref is n+1, because the clones were added starting
    /// at _Ref 1.
    /// </summary>
    public Material GetStencilMaterial(int refIndex)
    {
        return m_clonedMaterialsStencil[refIndex];
    }

    public Material GetLiquidMaterial(int refIndex)
    {
        return m_clonedMaterialsLiquid[refIndex];
    }

    public Material GetLiquidMaterialComplex(int refIndex)
    {
        return m_clonedMaterialsLiquidComplex[refIndex];
    }

    public Material GetBubbleMaterial(int refIndex)
    {
        return m_clonedBubblesMaterials[refIndex];
    }
}
