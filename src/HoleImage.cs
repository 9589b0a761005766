/*
 * An Image that reverses the usual mask stencil test. Under a mask it draws only where the stencil
 * bits differ from its mask depth, so it shows outside the mask shape. Stencil depth is recomputed
 * only when flagged, and the old mask material is released before it is replaced.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class HoleImage : Image
{
    public override Material GetModifiedMaterial(Material baseMaterial)
    {
        Material newMaterial = baseMaterial;

        if (m_ShouldRecalculateStencil)
        {
            var rootCanvas = MaskUtilities.FindRootSortOverrideCanvas(this.transform);
            m_StencilValue = maskable ? MaskUtilities.GetStencilDepth(transform, rootCanvas) : 0;
            m_ShouldRecalculateStencil = false;
        }

        var maskComponent = GetComponent<Mask>();
        if (m_StencilValue > 0 && (maskComponent == null || !maskComponent.IsActive()))
        {
            // At depth 2, the reference value and read mask are both 3 (binary 11), and pixels
            // whose two low stencil bits are not 11 get drawn; a write mask of 0 leaves the
            // stencil unchanged.
            var maskMat = StencilMaterial.Add(newMaterial, (1 << m_StencilValue) - 1, StencilOp.Keep, CompareFunction.NotEqual, ColorWriteMask.All, (1 << m_StencilValue) - 1, 0);
            StencilMaterial.Remove(m_MaskMaterial);
            m_MaskMaterial = maskMat;
            newMaterial = m_MaskMaterial;
        }
        return newMaterial;
    }
}
