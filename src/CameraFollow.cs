/*
 * Keeps the camera at the offset from target that it had at Start. Each LateUpdate eases it toward
 * that spot by deltaTime·smoothing, while FastFollow jumps there at once.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform target;
    public float smoothing = 5f;

    private Vector3 offset;

    private void Start()
    {
        offset = transform.position - target.position;
    }

    private void LateUpdate()
    {
        transform.position = Vector3.Lerp(transform.position, target.position + offset, Time.deltaTime * smoothing);
    }

    public void FastFollow()
    {
        transform.position = target.position + offset;
    }
}
