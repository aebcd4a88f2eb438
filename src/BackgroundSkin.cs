/*
 * Replaces the child skin with a random prefab from skins, randomly mirrored on x, and gives it
 * backgroundLayerMaterial tinted to defaultBackColor.
 */
using UnityEngine;

public class BackgroundSkin : MonoBehaviour {

    public Material backgroundLayerMaterial;
    public Color defaultBackColor;
    [Space(6)]
    public GameObject[] skins;
    private GameObject skin;
    // int of random prefab
    private int randomIndex;
    // bool for flip
    private bool flip;

    private void Start()
    {
        GenerateRandomSkin();
    }

    public void GenerateRandomSkin()
    {
        if (skin)
            Destroy(skin);
        // The int overload excludes the maximum, so any index of skins can come out.
        randomIndex = Random.Range(0, skins.Length);
        skin = Instantiate(skins[randomIndex], transform);
        // Range(0, 2) gives 0 or 1, so flipping is an even chance.
        flip = Random.Range(0, 2) == 0;
        skin.GetComponent<SpriteRenderer>().flipX = flip;
		// The material is shared, so this color applies to every renderer using it.
		backgroundLayerMaterial.SetColor("_Color", defaultBackColor);
		skin.GetComponent<SpriteRenderer>().material = backgroundLayerMaterial;
    }

	

}
