/*
 * Each frame moves this object to viewport point (x, y) of the main camera, 9 units in front of
 * it.
 */
using UnityEngine;

public class CameraAnchor : MonoBehaviour
{

    [Range(0, 1)]
    public float x;
    [Range(0, 1)]
    public float y;

    private Camera cam;


    private void Start()
    {
        cam = Camera.main;
    }

    private void Update()
    {
        transform.position = cam.ViewportToWorldPoint(new Vector3(x, y, 9));
    }

}
