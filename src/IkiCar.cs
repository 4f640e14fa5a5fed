/*
 * Drives a four-wheeled Unity rigidbody car, either from player input or by following a loop of
 * tagged waypoint transforms. Start must run first, because it builds the wheel data and waypoint
 * list that every later method indexes. Each physics step, FixedUpdate chooses steer, throttle,
 * brake and the Turbo drift mode. AutomaticTransmission then derives engine RPM and gear from the
 * wheelRPM left by the previous UpdateWheels call. UpdateWheels retunes suspension, friction,
 * torque and centre of mass per wheel, and places meshes, dust, skid marks and skid sound. Update
 * turns engineRPM into engine sound, and OnGUI lets the object named "Car" tune handling live.
 */
using System;
using UnityEngine;

[System.Serializable]
public class IkiCar : MonoBehaviour 
{ 
	 /// <summary>
	 /// Shared by all four wheels and recomputed inside the wheel loop; after Turbo mode it can sit
	 /// far above totalTorque and then decays back.
	 /// </summary>
	 float maxTorque = 0f;
	    float totalTorque = 250.0f;
	    float enginePower = 72.5f;
	    /// <summary>
	    /// cogY is overwritten on every wheel iteration of UpdateWheels, so only the start value
	    /// here is ever used unchanged.
	    /// </summary>
	    float cogY = 0.1f;
	    float cogZ = 0.0f;
	   
	    public Transform wheelFL;
	    public Transform wheelFR;
	    public Transform wheelBL;
	    public Transform wheelBR;

	    public WheelCollider collFL;
	    public WheelCollider collFR;
	    public WheelCollider collBL;
	    public WheelCollider collBR;

	    public Transform groundDustEffect;

	    float maxSteer = 30f;
	    bool onGround = false;

	    float brake = 0f;
	    float steer = 0f;
	    float motorCar = 0f;

	    float wheelRPM;

	    /// <summary>
	    /// Index order is front-left, front-right, back-left, back-right; AutomaticTransmission
	    /// relies on 2 and 3 being the rear pair.
	    /// </summary>
	    WheelData[] wheels;

	    float suspensionHeight = 0.1f;
	    float dampers = 20f;
	    float springs = 4000;
	    float forwFriction = 1f;
	    float sideFriction = 0.05f;

	    float pich = 0f;

	    /// <summary>
	    /// Nonzero selects the drift branches in UpdateWheels; it is the "Turbo" axis cast to int,
	    /// so only a fully pressed axis gives nonzero.
	    /// </summary>
	    int Turbo = 0;

	    public int engineRPM = 0;
	    /// <summary>
	    /// Four gears, so gear stays within 0..3; a higher ratio gives more engine RPM for the same
	    /// wheel RPM.
	    /// </summary>
	    float[] gearRatios = new float[]{3.8f, 2.90f, 2.1f, 1.8f};
	    public int gear = 0;
	    bool gearEngaged = true;
	    float changeGearTime = 0.0f;
	    float gearShiftDelay = 0.5f;
	    float currentSpeed = 0.0f;
	    float maxSpeed = 300.0f;
	    public int shiftDownRPM = 6500;
	    public int shiftUpRPM = 9000;
	    public int minRPM = 1500;
	    public int maxRPM = 11000;

	    float slip = 0f;
	    float fSlip = 0f;

	    Skidmarks skidmarks = null;

	    #pragma warning disable 414
	    float volumenFX0 = 0f;
	    #pragma warning restore 414
	    #pragma warning disable 169
	    float Slip;
	    #pragma warning restore 169
	    public GameObject[] audioFx;
	    int wheelsGrounded;
	    public bool queryUserInput = true;
	    public GameObject waypointContainer; 
	    UnityScript.Lang.Array waypoints;
	    int currentWaypoint = 0;
	    float inputSteer = 0f;
	    float inputTorque = 0f;
	    #pragma warning disable 414
	    float smoothSteerFactor = 100f;
	    #pragma warning restore 414
	    float bounciness = 0.5f;
	    float DriftMultiplier = 0.5f;
	    float grip = 0.5f;
	    float transmision = 0.5f;
	    float brakeForce = 0.5f;

	    /// <summary>
	    /// Unboxes the argument, so anything but a boxed int throws InvalidCastException.
	    /// </summary>
	    public void GetCurrentWaypoint(object zeroWaypoint)
	    {
	        currentWaypoint = (int) zeroWaypoint;
	    }

	    public void Start()
	    {
	        // Only the object named "Car" keeps these balanced values; any other car gets a
	        // softer, heavier-engined, rear-driven setup with the mass shifted forward.
	        if ((this.transform).name == "Car")
	        {
	            bounciness = 0.5f;
	            brakeForce = 0.5f;
	            enginePower = 72.5f;
	            grip = 0.5f;
	            gearShiftDelay = 0.5f;
	            cogZ = 0f;
	            transmision = 0.5f;
	        }
	        else
	        {
	            bounciness = 1f;
	            brakeForce = 0.2f;
	            enginePower = 100f;
	            grip = 0.5f;
	            gearShiftDelay = 1f;
	            transmision = 0f;
	            cogZ = 0.3f;
	        }
	        skidmarks = (Skidmarks)FindObjectOfType(typeof(Skidmarks));

	        //Move center of mass
	        this.GetComponent<Rigidbody>().centerOfMass = new Vector3(0, cogY, cogZ);

	        //Create wheels
	        wheels = new WheelData[4];
	        for (int q = 0; q < 4; q++) wheels[q] = new WheelData();

	        wheels[0].graphic = wheelFL;
	        wheels[1].graphic = wheelFR;
	        wheels[2].graphic = wheelBL;
	        wheels[3].graphic = wheelBR;

	        wheels[0].coll = collFL;
	        wheels[1].coll = collFR;
	        wheels[2].coll = collBL;
	        wheels[3].coll = collBR;

	        // Only the front wheels get a mesh steer angle here; collider steering is governed
	        // separately by steerFactor below.
	        wheels[0].maxSteerAngle = maxSteer;
	        wheels[1].maxSteerAngle = maxSteer;

	        foreach (WheelData ua in wheels)
	        {
	            ua.coll.radius = 0.3f;
	        }
	        foreach (WheelData ua in wheels)
	        {
	            // Snaps each collider onto its mesh, and records the mesh rest height and rotation
	            // so UpdateWheels can offset from them.
	            ua.coll.transform.position = ua.graphic.position;

	            ua.originalPosition = ua.graphic.localPosition.y;
	            ua.originalRotation = ua.graphic.localRotation;

	            // JointSpring and WheelFrictionCurve are structs, so each must be copied, edited
	            // and assigned back or the change is lost.
	            JointSpring spring = ua.coll.suspensionSpring;
	            spring.spring = springs;
	            ua.coll.suspensionSpring = spring;

	            JointSpring damper = ua.coll.suspensionSpring;
	            damper.damper = dampers;
	            ua.coll.suspensionSpring = damper;

	            ua.coll.suspensionDistance = suspensionHeight;

	            WheelFrictionCurve forwardCurve = ua.coll.forwardFriction;
	            forwardCurve.stiffness = forwFriction;
	            ua.coll.forwardFriction = forwardCurve;

	            WheelFrictionCurve sideCurve = ua.coll.sidewaysFriction;
	            sideCurve.stiffness = sideFriction;
	            ua.coll.sidewaysFriction = sideCurve;

	            ua.coll.mass = 4.5f;
	        }

	        // Drive share is |powered + transmision|: with transmision 0 the rears get 1 and the
	        // fronts 0; with 0.5 all four get 0.5; with 1 the fronts get 1 and the rears 0.
	        wheels[0].powered = 0f;
	        wheels[1].powered = 0f;
	        wheels[2].powered = -1.0f;
	        wheels[3].powered = -1.0f;

	        wheels[0].driftFactor = 1.0f;
	        wheels[1].driftFactor = 1.0f;
	        wheels[2].driftFactor = 1.0f;
	        wheels[3].driftFactor = 1.0f;

	        wheels[0].steerFactor = 1.0f;
	        wheels[1].steerFactor = 1.0f;
	        wheels[2].steerFactor = 0.0f;
	        wheels[3].steerFactor = 0.0f;

	        //Start back fx
	        audioFx[0].GetComponent<AudioSource>().volume = 0;
	        audioFx[0].GetComponent<AudioSource>().Play();
	        // Needs waypointContainer assigned, since GetWaypoints reads its children without a
	        // null check.
	        GetWaypoints();
	    }

	    // Keep all the wheels on ground, applying their rotation and steer angles

	    public void UpdateWheels()
        {
	        onGround = false;
	        wheelsGrounded = 0;
	        audioFx[0].GetComponent<AudioSource>().volume = 0;
	        // Sums collider RPM weighted by drive share, e.g. rears at 500 rpm with transmision 0
	        // give 500+500 = 1000, and undriven wheels add nothing.
	        wheelRPM = wheels[0].coll.rpm * Mathf.Abs(wheels[0].powered + transmision) + wheels[1].coll.rpm * Mathf.Abs(wheels[1].powered + transmision) + wheels[2].coll.rpm * Mathf.Abs(wheels[2].powered + transmision) + wheels[3].coll.rpm * Mathf.Abs(wheels[3].powered + transmision);

	        foreach (WheelData ua in wheels) 
	        {
	            //Pimp up those suspensions
	            ua.coll.suspensionDistance = bounciness / 5f + suspensionHeight;

	            JointSpring spring = ua.coll.suspensionSpring;
	            // Lower bounciness stiffens both terms: at 0.5 the damper is 1000/50 = 20 and the
	            // spring 4000/0.5 = 8000; at 0.1 they reach 100 and 40000.
	            spring.damper = 1000 / (bounciness * 100f);
	            spring.spring = springs / bounciness;
	            ua.coll.suspensionSpring = spring;

	            //Apply correct rotation to every collider
	            ua.rotation = ua.rotation + ua.coll.rpm / 60f * 360f * Time.fixedDeltaTime;
	            // Wrapping into 0..360 keeps the accumulated angle from growing without bound.
	            ua.rotation = Mathf.Repeat(ua.rotation, 360f);
	            ua.graphic.localRotation = Quaternion.Euler(ua.rotation, ua.maxSteerAngle * steer, 0f) * ua.originalRotation;

	            //Create wheelhit for later use
	            WheelHit wheelHit = new WheelHit();

	            if (Turbo != 0)
	            {
	                // Drift mode lowers the mass as speed and spin rise, e.g. bounciness 0.5 and
	                // DriftMultiplier 0.5 at rest give -0.25 + 0.5 = 0.25, and 20 m/s lowers it by
	                // 0.2.
	                cogY = -bounciness / 2f + DriftMultiplier - (this.rigidbody.velocity.magnitude / 100f) - (this.rigidbody.angularVelocity.magnitude / 20f);
	                // Side grip drops with speed and with spin on driven wheels; the upper clamp
	                // equals the base sideFriction, so it can only loosen.
	                float wheelSideFriction = sideFriction - (this.rigidbody.velocity.magnitude / 300f) - (Mathf.Abs(ua.coll.rpm * DriftMultiplier / 15000f) * Mathf.Abs(ua.powered + transmision));
	                wheelSideFriction = Mathf.Clamp(wheelSideFriction, 0.005f, 0.05f);
	                WheelFrictionCurve sideCurve = ua.coll.sidewaysFriction;
	                sideCurve.stiffness = wheelSideFriction;
	                ua.coll.sidewaysFriction = sideCurve;
	                // Torque follows wheel spin, e.g. 500 rpm gives 11000 + 800 = 11800, clamped
	                // between 3000 and 25000.
	                maxTorque = Mathf.Abs(ua.coll.rpm * 22f) + 800;
	                maxTorque = Mathf.Clamp(maxTorque, 3000f, totalTorque * 100f);
	                WheelFrictionCurve forwardCurve = ua.coll.forwardFriction;
	                // Near-zero forward stiffness lets the wheels spin freely; the normal branch
	                // then restores it gradually.
	                forwardCurve.stiffness = 0.0016f;
	                ua.coll.forwardFriction = forwardCurve;
	            }
	            else
	            {
	                // Example at bounciness 0.5, enginePower 72.5, at rest: -0.05 + 0.2 - 0 +
	                // 0.0725 = 0.2225.
	                cogY = -bounciness / 10 + 0.2f - (this.rigidbody.velocity.magnitude / 200) + enginePower / 1000;
	                // These overwrite the public inspector values every normal-mode step; at
	                // enginePower 72.5 they give maxSpeed about 103.4, shift up 6206, shift down
	                // 3448, min 965 and max 7586.
	                maxSpeed = 7500 / enginePower;
	                shiftUpRPM = (int)(450000 / enginePower);
	                shiftDownRPM = (int)(250000/ enginePower);
	                minRPM = (int)(70000 / enginePower);
	                maxRPM = (int)(550000 / enginePower);
	                // After Turbo raised maxTorque, it falls by 20000 per second until it is back
	                // at or below totalTorque.
	                if (maxTorque > totalTorque)
	                    maxTorque -= Time.deltaTime * 20000;
	                else
	                {
	                    // e.g. engineRPM 6000 at enginePower 72.5 gives about 82.8 + 100 = 182.8,
	                    // kept within 100..250.
	                    maxTorque = engineRPM / enginePower + 100;
	                    maxTorque = Mathf.Clamp(maxTorque, 100f, totalTorque);
	                }
	                float wheelSideFriction;
	                // Above 1 m/s side grip falls with speed, e.g. grip 0.5 at 20 m/s gives 0.05 -
	                // 0.04 = 0.01; near standstill 1.05 pins the car against sideways sliding.
	                if (this.rigidbody.velocity.magnitude > 1f)
	                    wheelSideFriction = sideFriction - this.rigidbody.velocity.magnitude / (1000 * grip);
	                else
	                    wheelSideFriction = sideFriction + 1f;
	                wheelSideFriction = Mathf.Clamp(wheelSideFriction, 0.01f, 1.05f);
	                WheelFrictionCurve sideCurve = ua.coll.sidewaysFriction;
	                sideCurve.stiffness = wheelSideFriction;
	                ua.coll.sidewaysFriction = sideCurve;
	                // Forward stiffness climbs back by 0.2 per second, so recovering from Turbo's
	                // 0.0016 to 1 takes about five seconds.
	                if (ua.coll.forwardFriction.stiffness < forwFriction)
	                {
	                    WheelFrictionCurve forwardCurve = ua.coll.forwardFriction;
	                    forwardCurve.stiffness += Time.deltaTime / 5f;
	                    ua.coll.forwardFriction = forwardCurve;
	                }
	                else
	                {
	                    WheelFrictionCurve forwardCurve = ua.coll.forwardFriction;
	                    forwardCurve.stiffness = forwFriction;
	                    ua.coll.forwardFriction = forwardCurve;
	                }
	            }
	            // Written inside the loop, so the centre of mass ends each step at the value from
	            // the last wheel.
	            this.GetComponent<Rigidbody>().centerOfMass = new Vector3(0, cogY, cogZ);


	            if (ua.coll.GetGroundHit(out wheelHit))
	            {
	                // Torque is set only on grounded wheels; an airborne wheel keeps whatever
	                // motorTorque it had.
	                ua.coll.motorTorque =  maxTorque * motorCar * Mathf.Abs(ua.powered + transmision);

	                // slip and fSlip are fields overwritten per wheel, so after the loop they hold
	                // the last grounded wheel's values.
	                slip = wheelHit.sidewaysSlip;
	                fSlip = wheelHit.forwardSlip;


	                onGround = true;
	                Vector3 graphicPosition = ua.graphic.localPosition;
	                // Moves the mesh along the car's up axis so its bottom sits radius + 0.03
	                // above the contact point.
	                graphicPosition.y -= Vector3.Dot(ua.graphic.position - wheelHit.point, this.transform.up) - ua.coll.radius - 0.03f;
	                ua.graphic.localPosition = graphicPosition;

	                if (Turbo != 0)
	                {
	                    // Effects start only past 2 sideways or 1 forward slip; below that the
	                    // wheel's skid chain is broken with -1.
	                    if (Mathf.Abs(slip) > 2 || Mathf.Abs(fSlip) > 1f)
	                    {
	                        groundDustEffect.position = ua.graphic.position;
	                        groundDustEffect.GetComponent<ParticleEmitter>().minSize = 0.3f;
	                        groundDustEffect.GetComponent<ParticleEmitter>().maxSize = 0.6f;
	                        groundDustEffect.GetComponent<ParticleEmitter>().worldVelocity = rigidbody.velocity * 0.6f;

	                        // Dust strength mixes slip with driven RPM, e.g. wheelRPM 1000 and
	                        // sideways slip 3 give 1.5, capped at 4.
	                        float e = wheelRPM / 2000 * Mathf.Abs(slip) + wheelRPM / 300 * Mathf.Abs(fSlip);
	                        e = Mathf.Clamp(e, 0, 4);

	                        groundDustEffect.GetComponent<ParticleEmitter>().minEnergy = Mathf.Abs(e);
	                        groundDustEffect.GetComponent<ParticleEmitter>().maxEnergy = Mathf.Abs(e);
	                        groundDustEffect.GetComponent<ParticleEmitter>().minEmission = Mathf.Abs(e);
	                        groundDustEffect.GetComponent<ParticleEmitter>().maxEmission = Mathf.Abs(e);
	                        groundDustEffect.GetComponent<ParticleEmitter>().Emit();

	                        // The wheel's previous mark index goes in and the returned index is
	                        // kept for the next step.
	                        ua.lastSkidMark = skidmarks.AddSkidMark(wheelHit.point, wheelHit.normal, Mathf.Abs(slip) / 20 + Mathf.Abs(fSlip) / 10f, ua.lastSkidMark);

	                        // e.g. sideways slip 3 with no forward slip gives pitch 0.3 + 0.8 =
	                        // 1.1 and volume 6/20 = 0.3; a later airborne wheel in the same loop
	                        // sets volume back to 0.
	                        audioFx[0].GetComponent<AudioSource>().pitch = Mathf.Abs(slip / 10) + 0.8f + Mathf.Abs(fSlip) / 40;
	                        audioFx[0].GetComponent<AudioSource>().volume = (Mathf.Abs(slip) * 2 + Mathf.Abs(fSlip)) / 20;
	                    }
	                    else
	                        ua.lastSkidMark = -1;
	                }
	                else
	                {
	                    if (Mathf.Abs(slip) > 2 || Mathf.Abs(fSlip) > 1f)
	                    {
	                        // Normal mode puts dust at the contact point with fixed size, doubles
	                        // its energy, and weights forward slip three times more than in drift
	                        // mode.
	                        groundDustEffect.position = wheelHit.point;
	                        groundDustEffect.GetComponent<ParticleEmitter>().minSize = 0.6f;
	                        groundDustEffect.GetComponent<ParticleEmitter>().maxSize = 0.6f;
	                        groundDustEffect.GetComponent<ParticleEmitter>().worldVelocity = rigidbody.velocity * 0.6f;

	                        float e = wheelRPM / 2000 * Mathf.Abs(slip) + wheelRPM / 100 * Mathf.Abs(fSlip);
	                        e = Mathf.Clamp(e, 0, 4);

	                        groundDustEffect.GetComponent<ParticleEmitter>().minEnergy = Mathf.Abs(e * 2);
	                        groundDustEffect.GetComponent<ParticleEmitter>().maxEnergy = Mathf.Abs(e * 2);
	                        groundDustEffect.GetComponent<ParticleEmitter>().minEmission = Mathf.Abs(e);
	                        groundDustEffect.GetComponent<ParticleEmitter>().maxEmission = Mathf.Abs(e);
	                        groundDustEffect.GetComponent<ParticleEmitter>().Emit();

	                        ua.lastSkidMark = skidmarks.AddSkidMark(wheelHit.point, wheelHit.normal, Mathf.Abs(slip) / 20 + Mathf.Abs(fSlip) / 10f, ua.lastSkidMark);

	                        audioFx[0].GetComponent<AudioSource>().pitch = Mathf.Abs(slip / 10) + 0.8f + Mathf.Abs(fSlip) / 40;
	                        audioFx[0].GetComponent<AudioSource>().volume = (Mathf.Abs(slip) * 2 + Mathf.Abs(fSlip)) / 20;

	                    }
	                    else
	                        ua.lastSkidMark = -1;
	                }


	                // Scaling by |powered| brakes only the rear wheels, e.g. brake 1 and
	                // brakeForce 0.5 give 250 each.
	                if (brake > 0f)
	                    ua.coll.brakeTorque =  500 * brake * brakeForce * Mathf.Abs(ua.powered);
	                else
	                    ua.coll.brakeTorque = 0f;
	            }
	            else
	            {
	                audioFx[0].GetComponent<AudioSource>().volume = 0;
	                ua.lastSkidMark = -1;
	                Vector3 graphicPosition = ua.graphic.localPosition;
	                // An airborne wheel hangs at full suspension travel below its rest height.
	                graphicPosition.y = ua.originalPosition - suspensionHeight - bounciness / 5;
	                ua.graphic.localPosition = graphicPosition;
	            }

	            // The collider steer angle uses steerFactor, so the rear colliders never steer.
	            ua.coll.steerAngle = maxSteer * steer * ua.steerFactor;
	        }
	    }

	    // Update Engine RPM to be show on screen with some interpolation
	    public void Update()
	    {
	        // "i" switches between player control and waypoint following; "r" restarts the
	        // waypoint loop at index 0.
	        if ( Input.GetKeyDown("i"))
	            queryUserInput = !queryUserInput;
	        if ( Input.GetKeyDown("r"))
	            currentWaypoint = 0;
	        // e.g. engineRPM 6000 gives pitch 1.0 and volume about 0.67; pitch reaches its 1.5 cap
	        // at 11000 rpm.
	        pich = 0.4f + 0.0001f*engineRPM;
	        pich = Mathf.Clamp(pich, 0.4f, 1.5f);
	        this.GetComponent<AudioSource>().pitch = pich;
	        this.GetComponent<AudioSource>().volume = (pich/1.5f);
	    }

	    // Update physics

	    public void FixedUpdate()
        {

	        if (queryUserInput)
	        {
	            // The int cast truncates toward zero, so a partly pressed axis counts as 0.
	            Turbo = (int) (Input.GetAxis("Turbo"));
	            brake = Mathf.Clamp01(Input.GetAxis("HandBrake"));
	            // Above 15 m/s steering is scaled down, e.g. at 29 m/s full input gives 15/30 =
	            // 0.5.
	            if (this.rigidbody.velocity.magnitude > 15)
	                steer = (Input.GetAxis("Horizontal")) * 15 / (this.rigidbody.velocity.magnitude + 1);
	            else
	                steer = (Input.GetAxis("Horizontal"));
	            steer = Mathf.Clamp(steer, -1f, 1f);
	            // Throttle is cut while a gear change is pending.
	            if (!gearEngaged || Input.GetAxis("Vertical") == 0)
	                motorCar = 0f;
	            else
	                motorCar = Mathf.Clamp(Input.GetAxis("Vertical"), -1f, 1f);
	        }
	        else
	        {
	            steer = inputSteer;
	            // In waypoint mode a pending shift bleeds throttle off at 1 per second instead of
	            // cutting it.
	            if (!gearEngaged)
	            {
	                if (motorCar > 0)
	                    motorCar -= Time.deltaTime;
	            }
	            else
	                motorCar = inputTorque;
	            // Runs after steer is copied, so its new inputSteer takes effect on the next step.
	            NavigateTowardsWaypoint();
	        }
	        // Drag rises with speed, e.g. 25 m/s gives 0.5.
	        this.GetComponent<Rigidbody>().drag =  this.GetComponent<Rigidbody>().velocity.magnitude / 50;
	        // Transmission runs before the wheels, so it sees the wheelRPM from the previous step.
	        AutomaticTransmission();
	        UpdateWheels();
	    }

	    public void AutomaticTransmission()
	    {
	        // Speed in km/h (m/s times 3.6) plus a spin term of 10 per radian per second.
	        currentSpeed = this.GetComponent<Rigidbody>().velocity.magnitude * 3.6f + this.GetComponent<Rigidbody>().angularVelocity.magnitude * 10;
	        bool shouldShift = false;

	        // Gear and RPM update only while both rear wheels touch ground; otherwise engineRPM
	        // keeps its last value apart from the clamps below.
	        if ((wheels[2].coll.isGrounded && wheels[3].coll.isGrounded))
	        {

	            //Simulate engineRPM based in wheelRPM and selected gear
	            engineRPM = (int)(Mathf.Abs(wheelRPM) * gearRatios[gear] * Time.deltaTime * 100);

	            //Shift up?
	            if ((engineRPM > shiftUpRPM  && gear < (gearRatios.Length) - 1))
	            {
	                // Also requires enough road speed for the current gear, e.g. about 103.4/3.8 ≈
	                // 27.2 in gear 0, plus normal mode and forward throttle.
	                if ((currentSpeed > (maxSpeed) / gearRatios[gear]) && Turbo == 0 && motorCar > 0f)
	                {
	                    shouldShift = true;
	                    if (gearEngaged && shouldShift)
	                    {
	                        // Schedules the upshift gearShiftDelay seconds ahead; gearEngaged
	                        // false cuts throttle in FixedUpdate until then.
	                        changeGearTime = Time.time + gearShiftDelay;
	                        gearEngaged = false;
	                    }
	                }
	            }
	            //Time to shift?
	            if (!gearEngaged && Time.time > changeGearTime)
	            {
	                // The pending upshift completes only on a step where both rear wheels are
	                // grounded.
	                gear = gear + 1;
	                shouldShift = false;
	                gearEngaged = true;
	            }
	            //Shift down?
	            if ((engineRPM < shiftDownRPM) && !shouldShift && gear > 0)
	                gear = gear - 1;
	        }
	        //RPM limitator
	        if ((engineRPM) > maxRPM)
	            engineRPM = maxRPM;
	        // The limits apply on every step, including airborne ones.
	        if ((engineRPM) < minRPM)
	            engineRPM = minRPM;
	    }

	    /// <summary>
	    /// Rebuilds the list from the container's child transforms; the container itself is skipped
	    /// because GetComponentsInChildren includes it.
	    /// </summary>
	    public void GetWaypoints()
	    {
	        waypoints = new UnityScript.Lang.Array();
	        foreach (Transform waypoint in waypointContainer.GetComponentsInChildren(typeof(Transform)))
	        {
	            if (waypoint != waypointContainer.transform)
	                waypoints[waypoints.length] = waypoint;
	        }
	    }

	    /// <summary>
	    /// Steers toward the current waypoint and sets throttle and brake from its tag, then
	    /// advances the index when close.
	    /// </summary>
	    public void NavigateTowardsWaypoint()
	    {
	        Vector3 localTarget;
	        // The target is flattened to the car's height, so only horizontal offset counts.
	        localTarget = this.transform.InverseTransformPoint(new Vector3(((Transform)waypoints[currentWaypoint]).position.x, this.transform.position.y, ((Transform)waypoints[currentWaypoint]).position.z));
	        if (!(queryUserInput))
	        {
	            // x over distance is the sine of the bearing, e.g. a target 10 right and 10 ahead
	            // gives about 0.707.
	            inputSteer = (localTarget.x / localTarget.magnitude);
	            float targetAngle = (localTarget.z / localTarget.magnitude - Mathf.Abs(inputSteer / 5));
	            // "WayPointRun" ramps throttle up by 1 per second and releases the brake; the slow
	            // tags set fixed throttle; "WayPointBrake" cuts throttle and brakes at 0.9; any
	            // other tag leaves both unchanged.
	            if ((((Transform)waypoints[currentWaypoint]).tag == "WayPointRun"))
	            {
	                if (inputTorque < 1f)
	                    inputTorque = inputTorque + Time.deltaTime;
	                brake = 0f;
	            }
	            else if ((((Transform)waypoints[currentWaypoint]).tag == "WayPointSlow"))
	                inputTorque = 0.45f;
	            else if ((((Transform)waypoints[currentWaypoint]).tag == "WayPointBrake"))
	            {
	                inputTorque = 0f;
	                brake = 0.9f;
	            }
	            else if ((((Transform)waypoints[currentWaypoint]).tag == "WayPointDumSlow"))
	            {
	                inputTorque = 0.8f;
	                brake = 0f;
	            }
	        }
	        // Within 10 units the next waypoint becomes current, wrapping to 0 after the last,
	        // whoever is driving.
	        if ((localTarget.magnitude < 10))
	        {
	            if ((currentWaypoint < (waypoints.length - 1)))
	                currentWaypoint = currentWaypoint + 1;
	            else
	                currentWaypoint = 0;
	        }
	    }

	    public void OnGUI()
	    {
	        // The tuning panel appears only on the object named "Car".
	        if ((this.transform).name == "Car")
	        {
	            GUI.Box(new Rect(5, Screen.height - 305, 280, 300), string.Empty);

	            //Bounciness
	            bounciness = GUI.HorizontalSlider(new Rect(150, (Screen.height - 180), 128, 15), bounciness, 0.1f, 1f);
	            GUI.Label(new Rect(10, (Screen.height - 185), 150, 30), "Bounciness: " + bounciness.ToString("#0.00"));

	            //BrakeForce
	            brakeForce = GUI.HorizontalSlider(new Rect(150, (Screen.height - 160), 128, 15), brakeForce, 0.1f, 1f);
	            GUI.Label(new Rect(10, (Screen.height - 165), 150, 30), "Brake Force: " + brakeForce.ToString("#0.00"));

	            //Torque
	            enginePower = GUI.HorizontalSlider(new Rect(150, (Screen.height - 140), 128, 15), enginePower, 100f, 50f);
	            GUI.Label(new Rect(10, (Screen.height - 145), 150, 30), "EnginePower: " + (1000 / enginePower).ToString("#0.00"));

	            //Grip
	            grip = GUI.HorizontalSlider(new Rect(150, (Screen.height - 120), 128, 15), grip, 0.10f, 1f);
	            GUI.Label(new Rect(10, (Screen.height - 125), 150, 30), "Grip: " + grip.ToString("#0.00"));

	            //Shifting Delay
	            gearShiftDelay = GUI.HorizontalSlider(new Rect(150, (Screen.height - 100), 128, 15), gearShiftDelay, 0.1f, 1f);
	            GUI.Label(new Rect(10, (Screen.height - 105), 150, 30), "Shifting Delay: " + gearShiftDelay.ToString("#0.00"));

	            //Transmission
	            transmision = GUI.HorizontalSlider(new Rect(150, (Screen.height - 80), 128, 15), transmision, 0.0f, 1f);
	            GUI.Label(new Rect(10, (Screen.height - 85), 150, 30), "Traction Rear/Fwd: " + transmision.ToString("#0.00"));
	            GUI.Label(new Rect(10, (Screen.height - 45), 150, 30), "Works only with shif key");

	            //DriftMultiplier
	            DriftMultiplier = GUI.HorizontalSlider(new Rect(150, (Screen.height - 20), 128, 15), DriftMultiplier, 0.1f, 1f);
	            GUI.Label(new Rect(10, (Screen.height - 25), 150, 30), "DriftMultiplier: " + DriftMultiplier.ToString("#0.00"));

	            //Slow car Button
	            if (GUI.Button(new Rect(30, (Screen.height - 285), 100, 30), "Slow Car"))
	            {
	                bounciness = 1f;
	                brakeForce = 0.2f;
	                enginePower = 100f;
	                grip = 0.2f;
	                gearShiftDelay = 1f;
	                transmision = 0f;
	                DriftMultiplier = 0.5f;
	                this.transform.position += new Vector3(0, 1.1f, 0);
	            }
	            //GTA4 Car
	            if (GUI.Button(new Rect(160, (Screen.height - 285), 100, 30), "GTA4 Car"))
	            {
	                bounciness = 0.5f;
	                brakeForce = 0.3f;
	                enginePower = 75f;
	                grip = 0.3f;
	                gearShiftDelay = 0.5f;
	                transmision = 0f;
	                DriftMultiplier = 0.4f;
	                this.transform.position += new Vector3(0, 1.1f, 0);
	            }
	            //Racecar Button
	            if (GUI.Button(new Rect(30, (Screen.height - 245), 100, 30), "Race Car"))
	            {
	                bounciness = 0.3f;
	                brakeForce = 0.6f;
	                enginePower = 60f;
	                grip = 0.9f;
	                gearShiftDelay = 0.1f;
	                transmision = 0f;
	                DriftMultiplier = 1.0f;
	                this.transform.position += new Vector3(0, 1.1f, 0);
	            }
	            //Drifting Button - RWD
	            if (GUI.Button(new Rect(160, (Screen.height - 245), 100, 30), "Drift Car"))
	            {
	                bounciness = 0.4f;
	                brakeForce = 0.6f;
	                enginePower = 50f;
	                grip = 0.1f;
	                gearShiftDelay = 0.3f;
	                transmision = 0.2f;
	                DriftMultiplier = 0.5f;
	                this.transform.position += new Vector3(0, 1.1f, 0);
	            }
	        }
	    }
	}
