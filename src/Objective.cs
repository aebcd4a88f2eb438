/*
 * Holds one objective's serializable settings for the inspector, with curState hidden from it.
 */
using UnityEngine;

[System.Serializable]
public class Objective {

    public ObjectiveType type;

    public string description;

    public string descriptionX2;

    public string descriptionX3;

    public int howMuch;

    public int award;

    public bool complete;

    [HideInInspector]
    public int curState;
}
