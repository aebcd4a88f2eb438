/*
 * Turns on the assigned CameraFollow when an object named MainPlayer enters this trigger, and logs
 * every object that enters while isDebug is set.
 */
using UnityEngine;

public class StartFollowTrigger : MonoBehaviour
{
    public CameraFollow follow;

    [Space(15)]
    public bool isDebug;


    private void OnTriggerEnter(Collider other)
    {
        Log("Объект вошел в триггер: " + other.transform.name);

        if (other.transform.name == "MainPlayer")
        {
            follow.enabled = true;
        }
    }



    private void Log(string line) { if (isDebug) Debug.Log(line); }
}
