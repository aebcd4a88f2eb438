using UnityEngine;

public class BackgroundSkin : MonoBehaviour {

    public Material backgroundLayerMaterial;
    public Color defaultBackColor;
    [Space(6)]
    public GameObject[] skins;
    private GameObject skin;
    // int of random prefab
    private int rIndex;
    // bool for flip
    private bool rBool;

    private void Start()
    {
        GenerateRandomSkin();
    }

    /// <summary>
    /// Replaces the current skin with a random prefab, randomly mirrored. The shared material's
    /// colour is reset each time.
    /// </summary>
    public void GenerateRandomSkin()
    {
        if (skin)
            Destroy(skin);
        rIndex = Random.Range(0, skins.Length);
        skin = Instantiate(skins[rIndex], transform);
        rBool = Random.Range(0, 2) == 0 ? true : false;
        skin.GetComponent<SpriteRenderer>().flipX = rBool;
		// This writes to the shared material asset, so every skin using it changes too.
		backgroundLayerMaterial.SetColor("_Color", defaultBackColor);
		skin.GetComponent<SpriteRenderer>().material = backgroundLayerMaterial;
    }

	

}
