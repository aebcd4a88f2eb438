/*
 * Shows the last color passed to OnColorChange as a #RRGGBB label drawn to the right of the camera
 * view's center.
 */
using UnityEngine;

public class ExampleColorReceiver : MonoBehaviour {
    private Color color;
    private void OnColorChange(HSBColor color)
    {
        this.color = color.ToColor();
    }

    private void OnGUI()
    {
        Rect r = Camera.main.pixelRect;
        Rect example = new Rect(r.center.x + (r.height / 6) + 50, r.center.y, 100, 100);

        GUI.Label(example, "#" + ToHex(color.r) + ToHex(color.g) + ToHex(color.b));
    }


    /// <summary>
    /// Example: 0.5 gives (int)127.5 = 127, shown as 7F.
    /// </summary>
    private string ToHex(float n)
    {
        return ((int)(n * 255)).ToString("X").PadLeft(2, '0');
    }
}
