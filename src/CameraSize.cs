/*
 * Zooms the orthographic main camera out and back in, driven by two static flags that
 * CameraSizeRaycaster sets. Update polls the flags every frame, and Increase starts IncreaseAsync,
 * which eases up to a target size, holds while postpone stays true, then eases back to the size
 * captured in Awake. The big flag stops a running zoom from being restarted, and the restart event
 * snaps everything back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraSize : MonoBehaviour
{
    [SerializeField] private float maxSize = 10f;
    [SerializeField] private float smoothing = 1f;
    [SerializeField] private float holdingTime = 1f;
    
    public static bool postpone = false;
    public static bool extraSize;
    
    private float minSize;
    private bool big;
    
    private Camera cam;

    private void Awake()
    {
        cam = Camera.main;
        minSize = cam.orthographicSize;
        
        Restart.OnRestart += Reset;
    }

    private void OnDestroy()
    {
        Restart.OnRestart -= Reset;
    }

    private void Update()
    {
        if(postpone)
            Increase();
        if(extraSize)
        {
            big = false;
            Increase();
        }
    }

    private void Increase()
    {
        if(big == false)
        {
            StopCoroutine(nameof(IncreaseAsync));
            StartCoroutine(nameof(IncreaseAsync));
        }
    }

    IEnumerator IncreaseAsync()
    {
        // GetSize consumes extraSize, so with maxSize 10 the target is 14 once and 10 on later
        // runs.
        float size = GetSize();
        big = true;
        
        // Lerp never lands exactly on its target, hence the 0.05 margin.
        while (cam.orthographicSize < size - 0.05f)
        {
            cam.orthographicSize = Mathf.Lerp (cam.orthographicSize, size, Time.deltaTime * smoothing);
            yield return null;
        }

        while (postpone)
        {
            yield return new WaitForSeconds(holdingTime);
        }

        big = false;
        
        while (cam.orthographicSize > minSize + 0.05f)
        {
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, minSize, Time.deltaTime * smoothing);
            yield return null;
        }
    }

    private float GetSize()
    {
        if (extraSize)
        {
            extraSize = false;
            return maxSize + 4;
        }
        return maxSize;
    }

    private void Reset()
    {
        postpone = false;
        big = false;
        StopCoroutine(nameof(IncreaseAsync));
        cam.orthographicSize = minSize;
    }
}
