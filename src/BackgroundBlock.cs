/*
 * A pooled background block that, once enabled, checks the main camera's left viewport edge every
 * 1.7 seconds. When its right anchor has passed that edge, it deactivates itself. While only its
 * left anchor is behind the edge, it raises OnNextBlockNeed so the owner can bring in the next
 * block. SetPosition must run before the block is enabled, because it caches the camera the
 * coroutine reads and sets the layer that OnEnable uses to pick the decoration and scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundBlock : MonoBehaviour
{

    [SerializeField]
    private BackgroundBlockLayer layer;

    [SerializeField]
    private GameObject doodah;
    [SerializeField]
    private GameObject tree;

    [SerializeField]
    private Transform leftPoint;
    [SerializeField]
    private Transform rightPoint;

    [SerializeField]
    private SpriteRenderer[] mountains;


    private Camera cam;



    /// <summary>
    /// Uniform scale for Back layer blocks; SetPosition multiplies the half-width by the same
    /// factor so placement matches the shrunk size.
    /// </summary>
    private float backLayerScale = 0.6f;


    public delegate void NeedNextBlockEvent();
    /// <summary>
    /// Raised on every tick while leftPoint is left of the camera edge, so a subscriber may be
    /// called several times for one block.
    /// </summary>
    public event NeedNextBlockEvent OnNextBlockNeed;


    private void OnEnable()
    {
        // The coroutine reads cam, which only SetPosition assigns, so SetPosition has to precede
        // enabling.
        StartCoroutine("WatchTheBorder");

        // Layers other than Back and Middle show neither decoration; OnDisable hides both so a
        // reused block starts bare.
        switch (layer)
        {
            case BackgroundBlockLayer.Back:
                doodah.SetActive(true);
                break;
            case BackgroundBlockLayer.Middle:
                tree.SetActive(true);

                break;
        }

        SetScale();
    }

    private void OnDisable()
    {
        StopCoroutine("WatchTheBorder");

        tree.SetActive(false);
        doodah.SetActive(false);
    }



    private IEnumerator WatchTheBorder()
    {
        float left = 0;
        WaitForSeconds timer = new WaitForSeconds(1.7f);




        while (true)
        {
            yield return timer;

            // Viewport (0,0) maps to the world x of the camera's left edge.
            left = cam.ViewportToWorldPoint(Vector3.zero).x;

            // Once even the right anchor is off screen, the block switches itself off, which also
            // runs OnDisable; yield break ends this loop.
            if (rightPoint.position.x < left)
            {
                gameObject.SetActive(false);
                yield break;
            }

            if (leftPoint.position.x < left)
				if(OnNextBlockNeed != null)
                	OnNextBlockNeed();
        }
    }




    public void SetPosition(BackgroundBlockLayer _layer, float y, float z, bool defPosition = false)
    {
        if (cam == null)
        {
            cam = Camera.main;
        }

        layer = _layer;

        float x = cam.ViewportToWorldPoint(Vector3.one).x;

        // World offset from pivot to left anchor divided by the current scale gives the unscaled
        // half-width; for example, pivot 10, leftPoint 4 and scale 1 give 6.
        float halfsize = (transform.position.x - leftPoint.position.x) / transform.localScale.x;

        Vector3 newPos = transform.position;
        newPos.x = x + halfsize;

        if (layer == BackgroundBlockLayer.Back)
        {
            // SetScale runs later in OnEnable, so the Back half-width is shrunk here by hand:
            // right edge 20 and halfsize 6 give 20 + 3.6 = 23.6.
            newPos.x = x + (halfsize * backLayerScale);
        }

        newPos.y = y;
        newPos.z = z;

        if (defPosition)
        {
            // Instead puts the pivot half a half-width right of the camera's left edge: left edge
            // -15 and halfsize 6 give -12.
            float defX = cam.ViewportToWorldPoint(Vector3.zero).x + halfsize / 2f;

            newPos.x = defX;
        }



        transform.position = newPos;
    }



    private void SetScale()
    {
        Vector3 scale = Vector3.one;

        // Non-Back layers are reset to scale one, so a block reused on another layer drops the 0.6
        // scale.
        if (layer == BackgroundBlockLayer.Back)
        {
            scale = new Vector3(backLayerScale, backLayerScale, backLayerScale);
        }


        transform.localScale = scale;

    }


    public void SetMaterial(Material material)
    {
        for (int i = 0; i < mountains.Length; i++)
        {
            mountains[i].material = material;
        }

    }





}
