// Stand-in for HSBColor of the colour picker asset package (hue, saturation, brightness, alpha).
using UnityEngine;

public struct HSBColor
{
    public float h, s, b, a;

    public HSBColor(float h, float s, float b, float a = 1f)
    {
        this.h = h;
        this.s = s;
        this.b = b;
        this.a = a;
    }

    public Color ToColor()
    {
        // Six hue sectors; hue 1 wraps to 0 (red).
        float sector = (h - Mathf.Floor(h)) * 6f;
        int i = (int)sector;
        float f = sector - i;
        float p = b * (1f - s);
        float q = b * (1f - s * f);
        float t = b * (1f - s * (1f - f));

        switch (i)
        {
            case 0: return new Color(b, t, p, a);
            case 1: return new Color(q, b, p, a);
            case 2: return new Color(p, b, t, a);
            case 3: return new Color(p, q, b, a);
            case 4: return new Color(t, p, b, a);
            default: return new Color(b, p, q, a);
        }
    }
}
