using UnityEngine;
using System.Collections;

public class DisableOutsideCamera : MonoBehaviour {

    public float halfWidth;
    Transform myTransform;
    Camera cam;

    void Awake () {
        myTransform = transform;
        cam = Camera.main;
    }

    void OnEnable () {
        StartCoroutine("WatchBorder");
        Restart.OnRestart += Deactivate;
    }

    void OnDisable () {
        // Stopping by name only works because the coroutine was started by name.
        StopCoroutine("WatchBorder");
        Restart.OnRestart -= Deactivate;
    }

    IEnumerator WatchBorder () {
        // The interval is picked once per enable and reused for every wait.
        float time = Random.Range(1.5f, 2.5f);                          // Time to wait
        WaitForSeconds timer = new WaitForSeconds(time);
        while (true) {                                                  // Infinite loop
            yield return timer;                                         // Wait for time got before
            float left = cam.ViewportToWorldPoint(Vector3.zero).x;      // Get left side position from camera
            // halfWidth moves the test to the object's right edge, so it turns off only once fully
            // past the left border.
            if (myTransform.position.x + halfWidth < left) {            // Is outside the camera?
                Deactivate();                                           // Deactivate it
                yield break;                                            // End of the coroutine
            }
        }
    }

    void Deactivate () {
        gameObject.SetActive(false);
    }
}
