/*
 * Holds one integer in an asset created from the editor's asset menu.
 */
using UnityEngine;

[CreateAssetMenuAttribute]
public class IntegerVariable : ScriptableObject
{
    public int value;
}
