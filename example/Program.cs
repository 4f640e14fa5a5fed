/*
 * The start: plays Unity's part for the scripts of src/ on the engine stand-in of stubs/. It builds
 * the scene in code, runs the frame loop on one line of input a frame (see README) and prints the
 * state after each line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every Scene empties the shared GameObject.all list and resets Time.time and
/// Application.quitting. A new Scene therefore replaces the previous one's objects, and Frame and
/// Line run only the latest scene.
/// </summary>
public class Scene
{
	public GameObject car, computer, followCamera, carCamera;
	public Transform tourCamera;
	public ParticleEmitter dust;
	public Mesh skidMesh;
	/// <summary>
	/// Behaviours whose Start has run. HashSet.Add returns true only the first time, so each
	/// behaviour is started once. A behaviour on an inactive object is not recorded until its
	/// object is active.
	/// </summary>
	HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

	public Scene ()
	{
		GameObject.all.Clear();
		Time.time = 0;
		Application.quitting = false;
		Transform container = Make("Waypoints", null, 0, 0, 0);
		// Nearly in a line ahead, 30 units apart, so that a car driving straight passes each.
		string[] tags = { "WayPointRun", "WayPointSlow", "WayPointBrake", "WayPointDumSlow" };
		float[] x = { 0, 5, -5, 0 };
		// Waypoint i sits at (x[i], 0, 30 × (i + 1)) under the container, so Waypoint2, for
		// example, is at (-5, 0, 90) and tagged WayPointBrake.
		for (int i = 0; i < 4; i++) Make("Waypoint" + i, container, x[i], 0, 30 * (i + 1)).gameObject.tag = tags[i];
		// The dust object is made before the cars because Car looks it up with
		// GameObject.Find("Dust"). If it were made later, that lookup would give null and reading
		// its transform would throw.
		dust = Make("Dust", null, 0, 0, 0).gameObject.AddComponent<ParticleEmitter>();
		GameObject marks = new GameObject("Skidmarks");
		// The mesh that Skidmarks draws into through its MeshFilter; Line reads its triangle count
		// back.
		skidMesh = marks.AddComponent<MeshFilter>().mesh;
		marks.AddComponent<Skidmarks>();
		car = Car("Car", 0, container.gameObject);
		RestartWhenStuck restart = car.AddComponent<RestartWhenStuck>();
		restart.Auto = true;
		// The start position at (0, 0.5, 0) is the same place where Car puts this car.
		restart.startPosition = Make("StartPosition", null, 0, 0.5f, 0);
		computer = Car("Computer", -6, container.gameObject);
		computer.GetComponent<IkiCar>().queryUserInput = false;
		followCamera = Make("FollowCamera", null, 10, 10, -10).gameObject;
		followCamera.AddComponent<SimpleFollow>().targetObject = car.transform;
		// A child of the car, so it moves and turns with it: its world position is the car's
		// position plus the car's rotation applied to (0, 1.5, -4).
		carCamera = Make("CarCamera", car.transform, 0, 1.5f, -4).gameObject;
		new GameObject("Cameras").AddComponent<MultiCamara>().cameras = new[] { followCamera, carCamera };
		tourCamera = Make("TourCamera", null, 0, 20, 0);
		MoveCamera tour = tourCamera.gameObject.AddComponent<MoveCamera>();
		tour.camaraPos = new[] { Make("TourPos0", null, -20, 10, -20), Make("TourPos1", null, 20, 10, 80) };
		tour.camaraTarget = new[] { Make("TourTarget0", null, 0, 0, 0), Make("TourTarget1", null, 0, 0, 60) };
		tour.fixedTarget = Make("TourFixedTarget", null, 0, 0, 0);
		tour.Skin = new GUISkin();
		new GameObject("MainLight");
	}

	/// <summary>
	/// The parent is set before the local position, so x, y and z are relative to the parent, or
	/// world coordinates when parent is null. Setting parent also adds the transform to the
	/// parent's children, which GetComponentsInChildren walks.
	/// </summary>
	static Transform Make (string name, Transform parent, float x, float y, float z)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		t.localPosition = new Vector3(x, y, z);
		return t;
	}

	/// <summary>
	/// Wheel graphic i is on the left (-0.8) when i is even and at the front (1.3) when i is below
	/// 2, so i = 2 gives BL at (-0.8, -0.2, -1.3). The colliders start at the car's centre and
	/// grounded, so GetGroundHit reports contact from the first frame. The skid sound sits on a
	/// child, so GetComponent&lt;AudioSource&gt;() on the car finds only the car's own source.
	/// </summary>
	static GameObject Car (string name, float x, GameObject waypoints)
	{
		Transform car = Make(name, null, x, 0.5f, 0);
		car.gameObject.AddComponent<Rigidbody>();
		car.gameObject.AddComponent<AudioSource>();
		IkiCar ctl = car.gameObject.AddComponent<IkiCar>();
		Transform[] graphics = new Transform[4];
		WheelCollider[] colliders = new WheelCollider[4];
		string[] wheels = { "FL", "FR", "BL", "BR" };
		for (int i = 0; i < 4; i++) {
			graphics[i] = Make("Wheel" + wheels[i], car, i % 2 == 0 ? -0.8f : 0.8f, -0.2f, i < 2 ? 1.3f : -1.3f);
			colliders[i] = Make("Collider" + wheels[i], car, 0, 0, 0).gameObject.AddComponent<WheelCollider>();
			colliders[i].isGrounded = true;
		}
		ctl.wheelFL = graphics[0]; ctl.wheelFR = graphics[1]; ctl.wheelBL = graphics[2]; ctl.wheelBR = graphics[3];
		ctl.collFL = colliders[0]; ctl.collFR = colliders[1]; ctl.collBL = colliders[2]; ctl.collBR = colliders[3];
		ctl.groundDustEffect = GameObject.Find("Dust").transform;
		GameObject skidSound = Make("SkidSound", car, 0, 0, 0).gameObject;
		skidSound.AddComponent<AudioSource>();
		ctl.audioFx = new[] { skidSound };
		ctl.waypointContainer = waypoints;
		return car.gameObject;
	}

	/// <summary>
	/// An object counts as active only if it and every ancestor up the transform chain are active.
	/// The implicit bool ends the recursion at the root.
	/// </summary>
	static bool Active (GameObject g) => g.active && (!g.transform.parent || Active(g.transform.parent.gameObject));

	// Calls the method, where it has one, on every behaviour of an active object.
	static void Call (string method, Func<MonoBehaviour, bool> which = null)
	{
		// ToList takes a snapshot first, so components added during the calls don't change the
		// sequence being enumerated; they are reached only on a later call. GetMethod finds public
		// methods only, so a behaviour with no public method of that name is skipped.
		foreach (MonoBehaviour b in GameObject.all.Where(Active).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
			if (which == null || which(b)) b.GetType().GetMethod(method)?.Invoke(b, null);
	}

	/// <summary>
	/// Frame calls this first, so behaviours added since the last frame get their Start before any
	/// FixedUpdate.
	/// </summary>
	public void StartNew () => Call("Start", started.Add);

	/// <summary>
	/// One frame is one physics step of 0.02 s, since deltaTime and fixedDeltaTime are equal: 50
	/// frames advance Time.time by 1. Ground hits are set before FixedUpdate so scripts read this
	/// frame's contact. Positions move after FixedUpdate so a velocity set there counts in the same
	/// frame. GUI.drawn is cleared just before OnGUI so it holds only the last frame's text.
	/// </summary>
	public void Frame ()
	{
		StartNew();
		Time.time += Time.deltaTime;
		// What physics reports: each grounded wheel touches the ground (y = 0) below it.
		foreach (WheelCollider w in GameObject.all.Select(g => g.GetComponent<WheelCollider>()).Where(w => w)) {
			// Every collider, active or not, gets a hit straight below its current world position;
			// GetGroundHit reports it only while isGrounded is set.
			w.hit.point = new Vector3(w.transform.position.x, 0, w.transform.position.z);
			w.hit.normal = new Vector3(0, 1, 0);
		}
		Call("FixedUpdate");
		foreach (Rigidbody r in GameObject.all.Where(Active).Select(g => g.GetComponent<Rigidbody>()).Where(r => r))
			r.transform.position += r.velocity * Time.fixedDeltaTime;
		Call("Update");
		GUI.drawn.Clear();
		Call("OnGUI");
	}

	// Runs one line of input (see README) for its frames and returns the state after them.
	public string Line (string line)
	{
		int frames = 1;
		bool showGui = false;
		// Axes are cleared per line, so a value like Vertical=1 holds for every frame of the line
		// that sets it and for no later line.
		Input.axes.Clear();
		// The player car's four colliders; the rpm, ground, side and forward words set only these,
		// never the computer's wheels.
		WheelCollider[] wheels = car.GetComponentsInChildren(typeof(WheelCollider)).Cast<WheelCollider>().ToArray();
		foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
			string[] pair = word.Split('=');
			// A word with one '=' and no comma has its right side parsed, so 'speed=fast' throws a
			// FormatException. Bare words and 'click=x,y' get 0 here; the click is parsed below.
			float value = pair.Length == 2 && !pair[1].Contains(',') ? float.Parse(pair[1], CultureInfo.InvariantCulture) : 0;
			// Branches are tried in order: 'gui', then 'x' plus an integer (x25 runs 25 frames),
			// then any other bare word, which is a key or button such as 'c' or 'ResetCar'. A word
			// like 'x' or 'xyz' fails TryParse and becomes a key. Any unknown name=value sets an
			// axis.
			if (word == "gui") showGui = true;
			else if (word.StartsWith("x") && int.TryParse(word.Substring(1), out int n)) frames = n;
			else if (pair.Length == 1) Input.down.Add(word);
			else if (pair[0] == "click") {
				float[] xy = pair[1].Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
				GUI.click = new Vector3(xy[0], xy[1], 0);
			}
			else if (pair[0] == "speed") car.GetComponent<Rigidbody>().velocity = car.transform.rotation * new Vector3(0, 0, value);
			else if (pair[0] == "rpm") foreach (WheelCollider w in wheels) w.rpm = value;
			else if (pair[0] == "ground") foreach (WheelCollider w in wheels) w.isGrounded = value != 0;
			else if (pair[0] == "side") foreach (WheelCollider w in wheels) w.hit.sidewaysSlip = value;
			else if (pair[0] == "forward") foreach (WheelCollider w in wheels) w.hit.forwardSlip = value;
			else Input.axes[pair[0]] = value;
		}
		// Keys, buttons and the click are down in the line's first frame only.
		for (int i = 0; i < frames && !Application.quitting; i++, Input.down.Clear(), GUI.click = null) Frame();
		// Skid quads are triangles / 6, since each quad is two triangles of three indices. The
		// camera shown is the first active one of the two, and First throws if neither is active.
		string state = string.Join(" | ", new[] { car, computer }.Select(Describe)) + string.Format(CultureInfo.InvariantCulture,
			" | dust {0} skid quads {1} | camera {2} follow {3} tour {4}", dust.emitted, skidMesh.triangles.Length / 6,
			new[] { followCamera, carCamera }.First(c => c.active).name, followCamera.transform.position, tourCamera.position);
		// Empty strings drawn by the GUI are left out of the printed list.
		return showGui ? state + "\n  gui: " + string.Join("; ", GUI.drawn.Where(s => s != "")) : state;
	}

	/// <summary>
	/// Steer is read from the front-left collider, torque and brake from the back-left one, pitch
	/// from the car's own AudioSource, and skid from the volume of audioFx[0].
	/// </summary>
	static string Describe (GameObject car)
	{
		IkiCar ctl = car.GetComponent<IkiCar>();
		return string.Format(CultureInfo.InvariantCulture, "{0} {1} gear {2} rpm {3} steer {4:0.0} torque {5:0} brake {6:0} pitch {7:0.00} skid {8:0.00}",
			car.name, car.transform.position, ctl.gear, ctl.engineRPM, ctl.collFL.steerAngle, ctl.collBL.motorTorque,
			ctl.collBL.brakeTorque, car.GetComponent<AudioSource>().pitch, ctl.audioFx[0].GetComponent<AudioSource>().volume);
	}

	public static void Main ()
	{
		// This covers any formatting or parsing that does not name a culture itself.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Scene scene = new Scene();
		string line;
		while (!Application.quitting && (line = Console.ReadLine()) != null) Console.WriteLine(scene.Line(line));
	}
}
