/*
 * A stand-in for the Unity engine (not the engine): the state that Unity's physics, sound,
 * particles and meshes would hold, set by the scripts and by the host.
 */
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float drag;
	}

	public struct JointSpring
	{
		public float spring, damper;
	}

	public struct WheelFrictionCurve
	{
		public float stiffness;
	}

	public struct WheelHit
	{
		public Vector3 point, normal;
		public float sidewaysSlip, forwardSlip;
	}

	public class WheelCollider : Component
	{
		public float radius, mass, suspensionDistance, motorTorque, brakeTorque, steerAngle, rpm;
		public JointSpring suspensionSpring;
		public WheelFrictionCurve forwardFriction, sidewaysFriction;
		public bool isGrounded;
		// The ground contact that physics reports while the wheel is grounded.
		public WheelHit hit;

		public bool GetGroundHit(out WheelHit wheelHit)
		{
			wheelHit = hit;
			return isGrounded;
		}
	}

	public class AudioSource : Component
	{
		public float volume = 1, pitch = 1;
		public bool isPlaying;

		public void Play() => isPlaying = true;
	}

	public class ParticleEmitter : Component
	{
		public float minSize, maxSize, minEnergy, maxEnergy, minEmission, maxEmission;
		public Vector3 worldVelocity;
		// How many particles it has emitted.
		public int emitted;

		public void Emit() => emitted += (int)System.MathF.Round((minEmission + maxEmission) / 2);
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
	}

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
	}
}

namespace UnityScript.Lang
{
	// The script language's growable list: setting the item at length appends it.
	public class Array : System.Collections.IEnumerable
	{
		System.Collections.Generic.List<object> items = new System.Collections.Generic.List<object>();

		public int length => items.Count;

		public object this[int index]
		{
			get => items[index];
			set { if (index == items.Count) items.Add(value); else items[index] = value; }
		}

		public System.Collections.IEnumerator GetEnumerator() => items.GetEnumerator();
	}
}
