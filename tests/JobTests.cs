// One test a job of the scripts, each through the example's scene and frame loop.
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit builds a new JobTests for every test, so each test gets its own Scene. Scene and the
/// engine classes keep static state, so the tests rely on xUnit's default of running one class's
/// tests one after another.
/// </summary>
public class JobTests
{
	Scene s = new Scene();

	IkiCar Car => s.car.GetComponent<IkiCar>();
	IkiCar Computer => s.computer.GetComponent<IkiCar>();
	AudioSource SkidSound => Car.audioFx[0].GetComponent<AudioSource>();

	/// <summary>
	/// Reads a non-public instance field by name through reflection. A misspelt name gives a null
	/// FieldInfo and a NullReferenceException.
	/// </summary>
	static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

	/// <summary>
	/// Passes when the two points are less than 0.01 apart; the failure message shows both.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);

	/// <summary>
	/// StartNew runs only the Start methods, with no frame, so the values checked are those Start
	/// leaves. The waypoints are expected in the container's child order.
	/// </summary>
	[Fact]
	public void CarSetUpTunesTheWheelsAndCollectsTheWaypoints()
	{
		s.StartNew();
		foreach (WheelCollider w in new[] { Car.collFL, Car.collFR, Car.collBL, Car.collBR }) {
			Assert.Equal(0.3f, w.radius);
			Assert.Equal(4000f, w.suspensionSpring.spring);
			Assert.Equal(20f, w.suspensionSpring.damper);
			Assert.Equal(0.1f, w.suspensionDistance);
			Assert.Equal(1f, w.forwardFriction.stiffness);
			Assert.Equal(0.05f, w.sidewaysFriction.stiffness);
			Assert.Equal(4.5f, w.mass);
		}
		Near(Car.wheelBR.position, Car.collBR.transform.position);
		Assert.Equal(0f, s.car.GetComponent<Rigidbody>().centerOfMass.z);
		Assert.Equal(0.3f, s.computer.GetComponent<Rigidbody>().centerOfMass.z);
		Assert.True(SkidSound.isPlaying);
		Assert.Equal(0f, SkidSound.volume);
		UnityScript.Lang.Array waypoints = (UnityScript.Lang.Array)Field(Car, "waypoints");
		Assert.Equal(new[] { "Waypoint0", "Waypoint1", "Waypoint2", "Waypoint3" }, waypoints.Cast<Transform>().Select(t => t.name));
	}

	/// <summary>
	/// Each Line runs one frame unless it has an xN word. Speed is set before that frame, so the
	/// car is already moving when the scripts run. The steer checks expect 30 degrees at speed 10
	/// and half that at speed 29.
	/// </summary>
	[Fact]
	public void PlayerDrivesThePoweredWheelsAndSteersTheFrontOnes()
	{
		s.Line("Vertical=1 speed=10");
		Assert.True(Car.collBL.motorTorque > 0);
		Assert.Equal(0f, Car.collBL.brakeTorque);
		Assert.Equal(0.2f, s.car.GetComponent<Rigidbody>().drag, 3);
		s.Line("Horizontal=1 HandBrake=1");
		Assert.Equal(30f, Car.collFL.steerAngle);
		Assert.Equal(0f, Car.collBL.steerAngle);
		Assert.Equal(250f, Car.collBR.brakeTorque);
		Assert.Equal(0f, Car.collFR.brakeTorque);
		s.Line("Horizontal=1 speed=29");
		Assert.Equal(15f, Car.collFL.steerAngle, 3);
	}

	/// <summary>
	/// The first line's 25 frames are 0.5 s and the next line's 10 frames another 0.2 s. Gear 1 is
	/// expected only after the second line, then a drop back to gear 0 and minRPM with rpm=0, with
	/// minRPM kept while the wheels are off the ground.
	/// </summary>
	[Fact]
	public void GearboxShiftsUpAfterTheDelayAndDownAtLowRpm()
	{
		s.Line("Vertical=1 rpm=1000 speed=20 x25");
		Assert.Equal(0, Car.gear);
		Assert.Equal(0f, Car.collBL.motorTorque);
		Assert.Equal(Car.maxRPM, Car.engineRPM);
		s.Line("Vertical=1 x10");
		Assert.Equal(1, Car.gear);
		s.Line("rpm=0 x2");
		Assert.Equal(0, Car.gear);
		Assert.Equal(Car.minRPM, Car.engineRPM);
		s.Line("rpm=1000 ground=0");
		Assert.Equal(Car.minRPM, Car.engineRPM);
	}

	/// <summary>
	/// With pitch = 0.4 + 0.0001 × engineRPM and volume = pitch / 1.5, an engineRPM of 3000 would
	/// give pitch 0.7 and volume about 0.467.
	/// </summary>
	[Fact]
	public void EngineSoundFollowsTheRpm()
	{
		s.Line("Vertical=1 rpm=1000 speed=20 x5");
		AudioSource engine = s.car.GetComponent<AudioSource>();
		Assert.Equal(0.4f + 0.0001f * Car.engineRPM, engine.pitch, 3);
		Assert.Equal(engine.pitch / 1.5f, engine.volume, 3);
	}

	[Fact]
	public void WheelsFollowSuspensionGripSpinSteerAndGround()
	{
		s.Line("rpm=100 speed=10 Horizontal=1");
		Assert.Equal(0.2f, Car.collFL.suspensionDistance, 3);
		Assert.Equal(8000f, Car.collFL.suspensionSpring.spring, 3);
		Assert.Equal(0.03f, Car.collFL.sidewaysFriction.stiffness, 3);
		// The 12 degrees of roll match 100 rpm over one 0.02 s frame: 100 / 60 × 360 × 0.02 = 12.
		Near(Quaternion.Euler(12, 30, 0) * new Vector3(0, 0, 1), Car.wheelFL.localRotation * new Vector3(0, 0, 1));
		Assert.Equal(0.33f, Car.wheelFL.position.y, 3);
		s.Line("rpm=100 speed=10 Turbo=1");
		Assert.Equal(0.015f, Car.collBL.sidewaysFriction.stiffness, 3);
		Assert.Equal(0.0016f, Car.collBL.forwardFriction.stiffness, 4);
		s.Line("ground=0");
		Assert.Equal(-0.4f, Car.wheelFL.localPosition.y, 3);
	}

	/// <summary>
	/// The first slipping line is expected to emit no dust and the second 16; each Emit call adds
	/// the rounded mean of minEmission and maxEmission. Zero slip or leaving the ground is expected
	/// to silence the skid sound.
	/// </summary>
	[Fact]
	public void SkidOnSlipEmitsDustAndSound()
	{
		s.Line("rpm=300 side=2 forward=1");
		Assert.Equal(0, s.dust.emitted);
		s.Line("rpm=300 side=3 forward=2");
		Assert.Equal(16, s.dust.emitted);
		Assert.Equal(0f, s.dust.transform.position.y, 3);
		Assert.Equal(1.15f, SkidSound.pitch, 3);
		Assert.Equal(0.4f, SkidSound.volume, 3);
		s.Line("side=0 forward=0");
		Assert.Equal(0f, SkidSound.volume);
		s.Line("rpm=300 side=3 Turbo=1");
		Assert.Equal(0.33f, s.dust.transform.position.y, 3);
		s.Line("ground=0");
		Assert.Equal(0f, SkidSound.volume);
	}

	/// <summary>
	/// Broadcasting 2 points the computer at Waypoint2, tagged WayPointBrake, after which it is
	/// expected to brake. Then 'i' turns the player car's queryUserInput off. At speed 40, 40
	/// frames are 32 units of travel, past Waypoint0 at z 30. The next 120 frames add 96 more, past
	/// Waypoint3 at z 120, after which the index is expected to wrap to 0.
	/// </summary>
	[Fact]
	public void ComputerSteersToItsWaypointAndDrivesByItsTag()
	{
		s.Line("x2");
		Assert.True(Computer.collFL.steerAngle > 0);
		Assert.True(Computer.collBL.motorTorque > 0);
		s.computer.BroadcastMessage("GetCurrentWaypoint", 2);
		s.Line("x2");
		Assert.True(Computer.collBL.brakeTorque > 0);
		Assert.Equal(0f, Computer.collBL.motorTorque);
		s.Line("i");
		s.Line("speed=40 x40");
		Assert.Equal(1, Field(Car, "currentWaypoint"));
		s.Line("speed=40 x120");
		Assert.Equal(0, Field(Car, "currentWaypoint"));
	}

	/// <summary>
	/// 'i' is expected to toggle queryUserInput each time it is pressed, and 'r' to set the
	/// waypoint index back to 0.
	/// </summary>
	[Fact]
	public void KeysToggleDrivingAndSetTheWaypoint()
	{
		s.Line("i");
		Assert.False(Car.queryUserInput);
		s.Line("i");
		Assert.True(Car.queryUserInput);
		s.car.BroadcastMessage("GetCurrentWaypoint", 3);
		Assert.Equal(3, Field(Car, "currentWaypoint"));
		s.Line("r");
		Assert.Equal(0, Field(Car, "currentWaypoint"));
	}

	/// <summary>
	/// A click counts only during its line's first frame; the empty line after it redraws, so
	/// GUI.drawn shows the result. The second click, at (80, 370), is expected to hit a preset
	/// button that also lifts the car to y 1.6.
	/// </summary>
	[Fact]
	public void TuningPanelSlidersAndPresets()
	{
		s.Line("click=278,425");
		s.Line("");
		Assert.Single(GUI.drawn, "Bounciness: 1.00");
		Assert.Contains("DriftMultiplier: 0.50", GUI.drawn);
		s.Line("click=80,370");
		Assert.Equal(1.6f, s.car.transform.position.y, 3);
		s.Line("");
		Assert.Contains("Bounciness: 0.30", GUI.drawn);
		Assert.Contains("EnginePower: 16.67", GUI.drawn);
		Assert.Contains("Shifting Delay: 0.10", GUI.drawn);
	}

	/// <summary>
	/// One slipping frame adds no quad, since a mark's first section has nothing to join. Two more
	/// frames give 8 quads (48 indices), each markWidth 0.275 wide. After leaving the ground, the
	/// next slipping frame only starts new marks, so the count stays at 8 until a further frame
	/// adds 4. Zero slip ends marks the same way.
	/// </summary>
	[Fact]
	public void SkidMarksContinueWhileTheWheelSlipsOnTheGround()
	{
		s.Line("speed=10 rpm=300 side=3");
		Assert.Empty(s.skidMesh.triangles);
		s.Line("speed=10 rpm=300 side=3 x2");
		Assert.Equal(8 * 6, s.skidMesh.triangles.Length);
		Assert.Equal(0.275f, (s.skidMesh.vertices[0] - s.skidMesh.vertices[1]).magnitude, 3);
		Assert.Equal(0.15f, s.skidMesh.colors[2].a, 3);
		s.Line("ground=0");
		s.Line("ground=1 side=3");
		Assert.Equal(8 * 6, s.skidMesh.triangles.Length);
		s.Line("side=3");
		Assert.Equal(12 * 6, s.skidMesh.triangles.Length);
		s.Line("side=0");
		s.Line("side=3");
		Assert.Equal(12 * 6, s.skidMesh.triangles.Length);
	}

	/// <summary>
	/// Each speed=1 line moves the car 0.02 along z and speed=0 then holds it still, so after two
	/// rounds it stands at z 0.04. No restart is expected after either 240-frame stop (4.8 s), but
	/// one is expected within the next 20 frames. Without a start position, ResetCar is expected to
	/// lift the car 0.1 where it stands and clear its rotation.
	/// </summary>
	[Fact]
	public void ResetCarByButtonAndWhenStuck()
	{
		s.Line("speed=10 x10");
		s.car.GetComponent<Rigidbody>().angularVelocity = new Vector3(1, 0, 0);
		s.Line("ResetCar");
		Near(new Vector3(0, 0.5f, 0), s.car.transform.position);
		Assert.Equal(Vector3.zero, s.car.GetComponent<Rigidbody>().velocity);
		Assert.Equal(Vector3.zero, s.car.GetComponent<Rigidbody>().angularVelocity);
		s.Line("speed=1");
		s.Line("speed=0 x240");
		s.Line("speed=1");
		s.Line("speed=0 x240");
		Near(new Vector3(0, 0.5f, 0.04f), s.car.transform.position);
		s.Line("x20");
		Near(new Vector3(0, 0.5f, 0), s.car.transform.position);
		s.car.GetComponent<RestartWhenStuck>().startPosition = null;
		s.car.transform.rotation = Quaternion.Euler(0, 90, 0);
		s.Line("ResetCar");
		Near(new Vector3(0, 0.6f, 0), s.car.transform.position);
		Assert.Equal(Quaternion.identity, s.car.transform.rotation);
	}

	/// <summary>
	/// Both positions match moving 5% of the way to a preset in one frame. From (-20, 10, -20)
	/// toward TourPos1 at (20, 10, 80) the step is (2, 0, 5). The second 'c' heads back toward
	/// TourPos0 with a step of (-0.1, 0, -0.25). After 'escape' the frame loop stops, so Time.time
	/// stands still.
	/// </summary>
	[Fact]
	public void CameraTourEasesToEachPresetInTurnAndQuitsOnEscape()
	{
		MoveCamera tour = s.tourCamera.GetComponent<MoveCamera>();
		s.Line("");
		Near(new Vector3(-20, 10, -20), s.tourCamera.position);
		Assert.Same(tour.Skin, GUI.skin);
		Near((tour.camaraTarget[0].position - s.tourCamera.position).normalized, s.tourCamera.rotation * new Vector3(0, 0, 1));
		s.Line("c");
		Near(new Vector3(-18, 10, -15), s.tourCamera.position);
		Near((tour.fixedTarget.position - s.tourCamera.position).normalized, s.tourCamera.rotation * new Vector3(0, 0, 1));
		s.Line("c");
		Near(new Vector3(-18.1f, 10, -15.25f), s.tourCamera.position);
		s.Line("escape");
		float time = Time.time;
		s.Line("x5");
		Assert.Equal(time, Time.time);
	}

	/// <summary>
	/// Call skips behaviours of inactive objects, so once 'c' deactivates the follow camera its
	/// SimpleFollow no longer moves it.
	/// </summary>
	[Fact]
	public void CameraSwitchKeepsOneActiveAndWraps()
	{
		s.Line("");
		Assert.True(s.followCamera.active);
		Assert.False(s.carCamera.active);
		s.Line("c");
		Assert.True(s.carCamera.active);
		Assert.False(s.followCamera.active);
		Vector3 stopped = s.followCamera.transform.position;
		s.Line("speed=10 x5");
		Assert.Equal(stopped, s.followCamera.transform.position);
		s.Line("c");
		Assert.True(s.followCamera.active);
	}

	/// <summary>
	/// A click at (724, 547), on the X slider, is expected to set offsetX to 0.
	/// </summary>
	[Fact]
	public void FollowCameraMovesTowardTheCarPlusTheSliderOffset()
	{
		s.Line("");
		Near(new Vector3(9.88f, 9.86f, -9.38f), s.followCamera.transform.position);
		s.Line("click=724,547");
		s.Line("");
		Assert.Contains("X: 0", GUI.drawn);
		Assert.Equal(0f, s.followCamera.GetComponent<SimpleFollow>().offsetX);
	}
}
