/*
 * Keeps two background blocks for one layer in a chain: the first placed at the camera's left, the
 * second just off the right edge. Each block's OnNextBlockNeed calls UpdateBlock. Once the front
 * block has deactivated, UpdateBlock moves the second block to the front and draws a fresh one
 * from BackgroundPool. A restart switches both off and starts again.
 */
using UnityEngine;

public class BackgroundLayer : MonoBehaviour {
    [SerializeField]
    private BackgroundBlockLayer layer;
    [SerializeField]
    private Material layerMaterial;

    private float y;
    private float z;



    private BackgroundBlock[] blocks = new BackgroundBlock[2];

    private void Awake()
    {
        // Captured in Awake, before Start calls Begin, so blocks use the layer's original world
        // height and depth.
        y = transform.position.y;
        z = transform.position.z;
    }

    private void Start()
    {
        Begin();

        Restart.OnRestart += Reset;
    }

    private void OnDestroy()
    {
        Restart.OnRestart -= Reset;
    }


    private void Begin()
    {
        CreateBlock(ref blocks[0], true, true, transform);
        CreateBlock(ref blocks[1], false, true, transform);

    }




    private void UpdateBlock()
    {
        // The event also fires while the front block is still visible; the chain only advances
        // after it has switched itself off.
        if (blocks[0].gameObject.activeInHierarchy)
        {
            return;
        }

        blocks[0] = blocks[1];

        CreateBlock(ref blocks[1], false, true, transform);
    }


    private void CreateBlock(ref BackgroundBlock block, bool defPosition, bool state, Transform parent)
    {
        // Detaches this handler from whatever block the slot holds before the slot is overwritten.
        if (block != null)
            block.OnNextBlockNeed -= UpdateBlock;

        block = BackgroundPool.GetRandomAvailable(layer);

        block.transform.SetParent(parent);
        block.SetPosition(layer, y, z, defPosition);
        block.SetMaterial(layerMaterial);

        Vector3 newPos = block.transform.localPosition;
        // After parenting to the layer, local y is forced to 0 so the block sits at the layer's
        // own height.
        newPos.y = 0;
        block.transform.localPosition = newPos;

        block.gameObject.SetActive(state);


        block.OnNextBlockNeed += UpdateBlock;
    }

    private void Reset()
    {
        // Both current blocks are switched off before Begin draws two new ones.
        blocks[0].gameObject.SetActive(false);
        blocks[1].gameObject.SetActive(false);

        Begin();


    }

}
