/*
 * Every 0.2 seconds casts a ray straight down and sets the static CameraSize flags from the name
 * of the first object hit; other names, or no hit at all, leave the flags as they were.
 */
using System.Collections;
using UnityEngine;

public class CameraSizeRaycaster : MonoBehaviour
{
    [SerializeField] private float minAngleToPostpone = 30f;

    private Transform myTransform;
    private Transform other;
    private RaycastHit hit;

    private void Start()
    {
        myTransform = transform;
        StartCoroutine(nameof(ShootTheFloor));
    }

    IEnumerator ShootTheFloor()
    {
        WaitForSeconds timer = new WaitForSeconds(0.2f);
        while (true)
        {
            Shoot();
            yield return timer;
        }
    }

    private void Shoot()
    {
        if (Physics.Raycast(myTransform.position, Vector3.down, out hit))
        {
            other = hit.transform;

            switch (other.name)
            {
                case "MeshPiece":
                    CheckAngle();
                    break;
                case "BridgeDetectCollider":
                    CameraSize.postpone = true;
                    break;
                case "GolemDetectCollider":
                    CameraSize.postpone = true;
                    break;
                default:
                    break;
            }
        }
    }

    private void CheckAngle()
    {
        // Ground steeper than the limit postpones the zoom-out, and the normal's angle from +x
        // picks slopes that face right: a normal (0.71, 0.71) is 45 from up and 45 from right, so
        // it sets extraSize too, while (-0.71, 0.71) is 135 from right and only postpones.
        if(Vector3.Angle(hit.normal, Vector3.up) > minAngleToPostpone)
        {
            float angle = Vector3.Angle(hit.normal, Vector3.right); // стена или отвес
            if (angle < 75)
                CameraSize.extraSize = true;

            CameraSize.postpone = true;
            return;
        }
        
        CameraSize.postpone = false;
        CameraSize.extraSize = false;
    }
}
