using System;
using System.Collections.Generic;
using UnityEngine;

// The shader colours of the complex-script fonts, one per ComplexFontColor (FontManager.data).
[Serializable]
public class ComplexFontData
{
    [Serializable]
    public class ShaderColor
    {
        public ComplexFontColor color;
        public Color value = Color.black;
    }

    public List<ShaderColor> colors = new List<ShaderColor>();

    // Black for a colour with no entry, as FontManager gives without data.
    public Color GetShaderColor(ComplexFontColor COLOR)
    {
        ShaderColor entry = colors.Find(x => x.color == COLOR);
        return entry != null ? entry.value : Color.black;
    }
}
