/*
 * Moves a layer vertically against the camera's vertical motion, scaled by parallaxSpeed. The
 * camera y is clamped between heightToStopEffectDown and heightToStopEffectUp, so the layer stops
 * shifting outside that band. Each frame the layer eases toward its target by Lerp, and a restart
 * restores its position and rebases on Restart.origCamPos.
 */
using UnityEngine;

public class ParallaxVertical : MonoBehaviour
{

	public Transform layer;
	public float smoothing = 1f;
	public float parallaxSpeed = 1f;
	public float heightToStopEffectDown = -400f;
	public float heightToStopEffectUp = -20f;


	private Transform cam;
	private Vector3 curCamPos;
	private Vector3 oldCamPosition;

	private float parallax;
	private float newPosY;
	private Vector3 originalPos;
	



	private void Awake()
	{
		cam = Camera.main.transform;
		oldCamPosition = cam.position;
		oldCamPosition.y = Mathf.Clamp(oldCamPosition.y, heightToStopEffectDown, heightToStopEffectUp);

		originalPos = layer.position;

		Restart.OnRestart += Reset;
	}

	private void OnDestroy()
	{
		Restart.OnRestart -= Reset;
	}



	public void Update()
	{
		curCamPos = cam.position;
		curCamPos.y = Mathf.Clamp(curCamPos.y, heightToStopEffectDown, heightToStopEffectUp);
		// Camera y from -50 to -60 with speed 1 gives +10; a move from -10 to -5 clamps both
		// values to -20 and gives 0.
		parallax = (oldCamPosition.y - curCamPos.y) * parallaxSpeed;
		newPosY = layer.localPosition.y + parallax;


		// Place new position 
		Vector3 heightTarget = new Vector3(layer.localPosition.x, newPosY, layer.localPosition.z);
		// Each frame the layer moves only deltaTime times smoothing of that frame's offset; the
		// next frame recomputes from the new position, so the rest of the offset is not carried
		// over.
		layer.localPosition = Vector3.Lerp(layer.localPosition, heightTarget, Time.deltaTime * smoothing);

		// Track changes in our position 
		oldCamPosition = curCamPos;
	}

	private void Reset()
	{
		oldCamPosition = Restart.origCamPos;
		oldCamPosition.y = Mathf.Clamp(oldCamPosition.y, heightToStopEffectDown, heightToStopEffectUp);
		// Restores the world position captured in Awake.
		layer.position = originalPos;
	}
}
