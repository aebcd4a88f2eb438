/*
 * Spins a rigidbody wheel around its local X axis with the arrow keys and writes its spin speed
 * into a renderer's _MotionAmount shader value.
 */
using UnityEngine;


public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    Rigidbody m_Rigidbody;

    // Start is called before the first frame update
    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        m_Rigidbody.maxAngularVelocity = 100;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0, 0), ForceMode.Acceleration);
        else if (Input.GetKey(KeyCode.DownArrow))
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0, 0), ForceMode.Acceleration);

        // Scales by the cap of 100 set in Start, so -10 rad/s gives 0.1, and the clamp then keeps
        // the value within ±0.25.
        float speed = -m_Rigidbody.angularVelocity.x / 100;

        if (motionVectorRenderer)
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(speed, -0.25f, 0.25f));
    }

    static class Uniforms
    {
        /// <summary>
        /// Caching the property ID avoids a string lookup every frame.
        /// </summary>
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }
}
