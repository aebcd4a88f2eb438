/*
 * Carries one public value, the plank's width in world units.
 */
using UnityEngine;

public class Plank : MonoBehaviour {

	public float worldWidth;

}
