/*
 * Spins a rigidbody wheel with the up and down arrow keys. Each frame it feeds the wheel's spin
 * rate to a motion-vector shader property on an optional renderer.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
	public float acceleration;
	public Renderer motionVectorRenderer;

	private Rigidbody m_Rigidbody;

	static class Uniforms
	{
		internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
	}

	void Start()
	{
		m_Rigidbody = GetComponent<Rigidbody>();
		// Raising the cap to 100 lets the wheel spin far faster than the physics default allows.
		m_Rigidbody.maxAngularVelocity = 100f;
	}

	void Update()
	{
		if (Input.GetKey(KeyCode.UpArrow))
		{
			m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.Acceleration);
		}
		else if (Input.GetKey(KeyCode.DownArrow))
		{
			m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.Acceleration);
		}

		// Update the motion vector shader's speed
		var motionSpeed = -m_Rigidbody.angularVelocity.x / 100;

		// The spin is divided by 100 and clamped to ±0.25; an x spin of -50 rad/s gives 0.5, which
		// is clamped to 0.25.
		if (motionVectorRenderer)
			motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(motionSpeed, -.25f, .25f));
	}
}
