// Stand-in for the Unity engine (UnityEngine.UI): UI components as state, masks and stencil helpers.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Rendering;

namespace UnityEngine.UI;

public class Graphic : Behaviour
{
    public Color color = Color.white;
    public Material material;
}

public class MaskableGraphic : Graphic
{
    public bool maskable = true;
    protected bool m_ShouldRecalculateStencil = true;
    protected int m_StencilValue;
    protected Material m_MaskMaterial;
}

public class Image : MaskableGraphic
{
    public Sprite sprite;
    public float fillAmount = 1;
    public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;
}

public class Text : MaskableGraphic
{
    public string text = "";
    public Font font;
    public int fontSize = 14;
}

public class Selectable : Behaviour
{
    public bool interactable = true;
}

public class Button : Selectable
{
    public class ButtonClickedEvent : UnityEvent { }
    public ButtonClickedEvent onClick = new ButtonClickedEvent();
    internal override void Remap(Dictionary<Object, Object> map)
    {
        base.Remap(map);
        var e = new ButtonClickedEvent(); e.calls.AddRange(onClick.calls); onClick = e;
    }
}

public class Toggle : Selectable
{
    public class ToggleEvent : UnityEvent<bool> { }
    public ToggleEvent onValueChanged = new ToggleEvent();
    bool on;
    public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
    internal override void Remap(Dictionary<Object, Object> map)
    {
        base.Remap(map);
        var e = new ToggleEvent(); e.calls.AddRange(onValueChanged.calls); onValueChanged = e;
    }
}

public class Slider : Selectable
{
    public float value { get; set; } = 1;
}

public class Mask : Behaviour
{
    public bool IsActive() => enabled && gameObject != null && gameObject.activeInHierarchy;
}

public class Canvas : Behaviour { }

public static class MaskUtilities
{
    /// <summary>The top-most Canvas among t and its ancestors, or null.</summary>
    public static Transform FindRootSortOverrideCanvas(Transform t)
    {
        Transform found = null;
        // Unity's version skips inactive Canvases and stops at the first one with overrideSorting;
        // this loop takes every Canvas up to the root.
        for (var p = t; p != null; p = p.parent) if (p.GetComponent<Canvas>() != null) found = p;
        return found;
    }

    /// <summary>Active Masks on t's ancestors (not t), up to and including stopAfter.</summary>
    public static int GetStencilDepth(Transform t, Transform stopAfter)
    {
        int depth = 0;
        if (t == null || t == stopAfter) return 0;
        for (var p = t.parent; p != null; p = p.parent)
        {
            var m = p.GetComponent<Mask>();
            if (m != null && m.IsActive()) depth++;
            if (p == stopAfter) break;
        }
        return depth;
    }
}

public static class StencilMaterial
{
    /// <summary>
    /// Each call here builds a new copy and Remove does nothing; Unity's StencilMaterial hands out
    /// a cached, reference-counted material for equal settings, and Remove lowers that count.
    /// </summary>
    public static Material Add(Material baseMat, int stencilID, StencilOp operation, CompareFunction compareFunction,
        ColorWriteMask colorWriteMask, int readMask, int writeMask)
    {
        var m = new Material(baseMat);
        m.SetInt("_Stencil", stencilID);
        m.SetInt("_StencilOp", (int)operation);
        m.SetInt("_StencilComp", (int)compareFunction);
        m.SetInt("_StencilReadMask", readMask);
        m.SetInt("_StencilWriteMask", writeMask);
        m.SetInt("_ColorMask", (int)colorWriteMask);
        return m;
    }

    public static void Remove(Material customMat) { }
}
