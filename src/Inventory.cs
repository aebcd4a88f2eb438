/*
 * An editor-creatable asset holding one skin-type list per wearable slot, plus an initialization
 * flag.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class Inventory : ScriptableObject{
    public bool isInitialilzed = false;
    public List<SkinType> headSkins;
    public List<SkinType> weaponSkins;
    public List<SkinType> bootsSkins;
    
}
