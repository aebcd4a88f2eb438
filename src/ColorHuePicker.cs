using UnityEngine;

public class ColorHuePicker : MonoBehaviour
{
	private void SetColor(HSBColor color)
	{
		// The hue travels as the x of the drag point.
		SendMessage("SetDragPoint", new Vector3(color.h, 0, 0));
	}
	
	private void OnDrag(Vector3 point)
	{
		//Pass new color up the hierarchy
		transform.parent.BroadcastMessage("SetHue", point.x);
	}
}
