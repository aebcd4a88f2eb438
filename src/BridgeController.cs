using UnityEngine;

/// <summary>
/// The pivot is the bridge's right end; planks are laid edge to edge over length to its left.
/// </summary>
public class BridgeController : MonoBehaviour
{
    public float length;

    public void Setup(PlankPool plankPool)
    {
        Vector3 pivot = transform.position;
        float x = pivot.x - length;

        while (x < pivot.x)
        {
            GameObject plank = plankPool.GetAvailable();

            if (plank == null)
                return;

            float width = plank.GetComponent<Plank>().worldWidth;

            plank.transform.position = new Vector3(x + width / 2f, pivot.y, pivot.z);
            plank.SetActive(true);

            x += width;
        }
    }
}
