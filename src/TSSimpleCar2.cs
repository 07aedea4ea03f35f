/*
 * Drives a traffic car or truck from AI input and simplified forces rather than wheel colliders.
 * The traffic AI pushes steering, brake and throttle through events each update, and the car
 * reports its speed back through another event. A coroutine, started on each enable, applies
 * engine, brake and sideways grip forces, limits acceleration with drag, and every 20 ticks
 * switches detail on or off by distance to the player. Trucks usually get a random trailer whose
 * wheels, signals and steering angle follow the cab. Nothing moves until UpdateTS has found the
 * player and set isTsSet.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class TSSimpleCar2 : MonoBehaviour {

	public GameObject brakeLigths;
	private bool upSideDown = false;

	[HideInInspector]
	public bool
		crashed;
	public bool carCanCrash;
	public GameObject turnRightLight, turnLeftLight;
	public Transform CoM;
	private float brake;
	private Rigidbody body;
	private float steering;
	private Transform myTransform;
	private TSTrafficAI trafficAI;
	private float lastSpeed;
	float speed;
	float myAccel;
	bool blinking;

	public Transform[] frontWheels;
	public Transform[] rearWheels;
	public Transform[] trailerWheels;

	public bool
		engineAudioEnabled = true;

	public float
		EngineTorque = 600.0f; //Torque of the engine.

	public float
		maxAcceleration = 5.0f; //(In meters/second)

	public float
		brakeTorque = 400.0f; //Torque of the brakes.

	public float
		turnSpeed = 3.0f; //How fast the car spins.

	public float
		carGrip = 70.0f; //How much the car grips.

	public float
		maxSpeed = 50.0f; //Max speed of the car (in kilometers per hour).

	public float
		maxSpeedToTurn = 0.2f; //Min speed to allow the steering.

	private float
	mySpeed; //Current speed.
	
	private Vector3 velo = Vector3.zero;
	private Vector3 tempVec; //Used to calculate our real velocity.
	private Vector3 flatVelo; //Our velocity that ignores the Y axis.
	private Vector3 engineForce = Vector3.zero; //Amount of force we will apply to the engine.
	private Vector3 localspeed;
	private Vector3 impulse = Vector3.zero; //Used to calculate our friction force.
	private Vector3 flatDir;
	private float slideSpeed; //How fast we are sliding.
	private float actualGrip;
	private Vector3 dir;

	public float
		minSpdForCrash = 10.0f;

	public Transform player;

	//Trailer
	public GameObject trailer;
	GameObject turnRightLightTraier, turnLeftLightTraier;
	public bool
		IsTruck;
	[HideInInspector]
	public bool
		hasTrailer;

	public GameObject[] containers = new GameObject[0];

	public bool
		activeShadow = true;

	public Color[] colors;

	int enabledTimes;
	bool isTsSet;

	//Used to give time for the RCC intiialize.
	Init init;
	int second;
	string[] tColor = new string[6]
	{"Red", "Yellow", "Green", "Black", "Blue", "Orange"};

	float _steer;
	
	float deltaTime = 0.016f;

	float timeStepFactor = 3.22f;

	void Awake ()
	{
		// The AI component is used without a null check here, and IsTruck is copied to it before
		// Start.
		trafficAI = GetComponent<TSTrafficAI> ();
		trafficAI.IsTruck = IsTruck;
		
		if (IsTruck) {
			// Random.Range over 0 to 5 exceeds 0.3 about 94% of the time, so most trucks get a
			// trailer.
			hasTrailer = Random.Range (0.0f, 5.0f) > 0.3f;
			if (hasTrailer) {
				SetTrailer ();
			}
		}

		myTransform = transform;
		body = GetComponent<Rigidbody> ();

		// Get Init in Camera.main
		init = Camera.main.GetComponent<Init>();
	}
	
	void Start ()
	{

		// The AI drives this car only through these four events: steering, brake and throttle
		// inputs, a speed query, and the turn signals.
		if (trafficAI != null) {
			trafficAI.OnUpdateAI += OnAIUpdate;
			trafficAI.UpdateCarSpeed += UpdateCarSpeed;
			trafficAI.OnTurnLeft += OnTurnLeft;
			trafficAI.OnTurnRight += OnTurnRight;
		}


		if (turnLeftLight != null) {
			turnLeftLight.SetActive (false);
		}

		if (turnRightLight != null) {
			turnRightLight.SetActive (false);
		}
		
		// Unity runs OnEnable before Start, so on the first enable this lowered centre of mass (y
		// = -2) replaces the one OnEnable set. Later enables reset it to CoM.localPosition.
		body.centerOfMass = new Vector3 (CoM.localPosition.x, -2f, CoM.localPosition.z);

		// The sensor stays disabled until Close turns it on near the player.
		transform.Find ("Player Sensor").gameObject.layer = 12;
		transform.Find ("Player Sensor").gameObject.SetActive (false);

		// Call UpdateTS
		UpdateTS ();

		if (!hasTrailer) {
			trafficAI.SetCarSizeAndReferencePoints (false);
		} else {
			trafficAI.SetCarSizeAndReferencePoints (true, trailer.transform);
		}
		
	}

	public void UpdateTS(){
		// The first RCC_CarControllerV3 in the scene is taken as the player for the distance
		// checks.
		player = Object.FindObjectOfType<RCC_CarControllerV3> ().transform;

		if (hasTrailer) {
			turnLeftLightTraier = trailer.transform.Find ("Lights/Signal/SignalLeft").gameObject;
			turnRightLightTraier = trailer.transform.Find ("Lights/Signal/SignalRight").gameObject;
		}

		isTsSet = true;
	}
	
	void SetTrailer ()
	{
		
		// The trailer is a random prefab from containers, parented to the car and placed at a
		// fixed offset behind the cab.
		trailer = Instantiate (containers [Random.Range (0, containers.Length)], transform) as GameObject;
		
		trailer.transform.localPosition = new Vector3 (0f, .95f, -2.2f);

		// Each direct child of the trailer's "Wheel" node is stored, so RotateVisualWheels can
		// spin it.
		trailerWheels = new Transform[trailer.transform.Find ("Wheel").childCount];
		int index = 0;
		foreach (Transform w in trailer.transform.Find("Wheel")) {
			
			trailerWheels [index] = w;
			index++;
			
		}
		
		if (isFar) {
			trailer.transform.Find ("Shadow").GetComponent<LostPolygon.SwiftShadows.SwiftShadow> ().enabled = false;
			trailer.transform.Find ("Wheel").gameObject.SetActive (false);
		}

		// Quality "Low" keeps the mobile shader. Any other value uses Standard on the chassis and
		// on the first material of each child renderer.
		string shader = "Mobile/Diffuse";
		if (Prefs.Quality != "Low") {
			shader = "Standard";
		}

		trailer.transform.Find ("Chassis").GetComponent<MeshRenderer>().sharedMaterial.shader = Shader.Find(shader);

		if (trailer.transform.Find ("Chassis").childCount > 0) {
			foreach (Transform t in trailer.transform.Find("Chassis").transform) {
				if (t.GetComponent<MeshRenderer>()) {
					t.GetComponent<MeshRenderer> ().sharedMaterials [0].shader = Shader.Find(shader);
				}
			}
		}
		
	}

	void OnEnable(){
	
		// Skipped on the first two enables. From the third enable on, the old trailer is replaced
		// by a new random one, whose signals UpdateTS takes, and the AI size is updated.
		if (hasTrailer && enabledTimes > 1) {
			Destroy (trailer.gameObject);
			SetTrailer ();
			UpdateTS ();
			trafficAI.SetCarSizeAndReferencePoints (true, trailer.transform);
		}

		enabledTimes += 1;
		
		if (CoM != null) {
			body.centerOfMass = CoM.localPosition;
		}
		
		crashed = false;
		
		// Trucks always end up with Standard, with specular highlights switched off on Low
		// quality. Cars use the legacy diffuse shader on Low and Standard otherwise.
		string shader = "Legacy Shaders/Diffuse";

		if (IsTruck) {
			if (Prefs.Quality == "Low") {
				transform.Find ("Chassis").GetComponent<MeshRenderer> ().sharedMaterial.EnableKeyword ("_SPECULARHIGHLIGHTS_OFF");
				transform.Find ("Chassis").GetComponent<MeshRenderer> ().sharedMaterial.SetFloat ("_SpecularHighlights", 0);
			}
			
			shader = "Standard";
		}

		if (Prefs.Quality != "Low") {
			shader = "Standard";

			if (IsTruck) {
				transform.Find ("Chassis").GetComponent<MeshRenderer> ().sharedMaterial.DisableKeyword ("_SPECULARHIGHLIGHTS_OFF");
				transform.Find ("Chassis").GetComponent<MeshRenderer> ().sharedMaterial.SetFloat ("_SpecularHighlights", 1);
			}
		}

		if (IsTruck) {
			// Trucks change the shared material, so the shader and colour texture affect every
			// object using it. Cars change their own material instance.
			transform.Find ("Chassis").GetComponent<MeshRenderer> ().sharedMaterial.shader = Shader.Find (shader);
			transform.Find ("Chassis").GetComponent<MeshRenderer> ().sharedMaterial.SetTexture ("_DetailAlbedoMap", Resources.Load ("Truck/Colors/" + tColor [Random.Range (0, tColor.Length)]) as Texture);
		} else {
			transform.Find ("Chassis").GetComponent<MeshRenderer> ().material.shader = Shader.Find (shader);
		}

		if (colors.Length > 0 && !IsTruck) {

			transform.Find ("Chassis").GetComponent<MeshRenderer> ().material.color = colors [Random.Range (0, colors.Length)];

		}
		
		StartCoroutine ("UpdateCar");
		
	}

	void OnDisable(){
		
		StopAllCoroutines ();

	}
	
	IEnumerator UpdateCar ()
	{

		// Runs every 0.04 s, while step sizes use a fixed deltaTime of 0.016, so force per tick
		// does not depend on the frame rate.
		while (true) {
			
			if (isTsSet) {
				
				if (!crashed && !upSideDown) {
					

					// second starts at 0 and increments each tick, so the distance check runs once
					// every 20 ticks, about 0.8 s. Within 120 units of the player gives full
					// detail.
					if (second == 20) {
						
						if ((player.position - transform.position).magnitude < 120) {
							
							Close ();
							
						} else {
							
							Far ();
							
						}
						
						second = 0;
					}

					second++;
					

					///THIS IS FOR LOW GRIP
					if (mySpeed < 40) {

						// engineForce comes from the previous tick's SuperSimplePhysicsUpdate. It
						// is scaled by 0.016 × 3.22 ≈ 0.0515 and only applied below a flat speed
						// of 40.
						body.AddForce (engineForce * deltaTime * timeStepFactor);
						
					}

					if (mySpeed > maxSpeedToTurn) {
						
						body.MoveRotation (body.rotation * Quaternion.Euler (new Vector3 (0, turnSpeed * steering, 0)));

						if (hasTrailer) {
							// The trailer's target angle shrinks with speed, using speed capped at
							// 20. At 0 it is -90 × steering, and at 20 it is -(1 - 20/25) × 90 =
							// -18 × steering. The trailer eases toward it by 6.4% per tick.
							_steer = Mathf.Lerp (_steer, (- (1 - (speed < 20f ? speed : 20f) / 25f) * 90) * steering, deltaTime * 4f);
							trailer.transform.localRotation = Quaternion.Euler (0, _steer, 0);
						}

					}

					if (!isFar) {
						if (brake > 0) {

							if (body.velocity.sqrMagnitude > 0) {

								// The brake pushes against the current velocity at front-wheel
								// height below the car's centre. The force is brakeTorque × brake
								// × 0.0515.
								body.AddForceAtPosition (-body.velocity.normalized * brakeTorque * brake * deltaTime * timeStepFactor, new Vector3 (myTransform.position.x, frontWheels [0].transform.position.y, myTransform.position.z));

							}
							
						}

						RotateVisualWheels ();

					}

					// The factor 0.05/deltaTime cancels deltaTime, so this always applies 5% of
					// the friction impulse from the previous tick.
					body.AddForce (impulse * deltaTime * (0.05f/deltaTime));

					SuperSimplePhysicsUpdate (_throttle, steering);
					

				} 
			}
			
			if (!isFar) {
				
				// speed is set only by UpdateCarSpeed when the AI asks for it, so this difference
				// depends on how often the AI updates.
				myAccel = (speed - lastSpeed) / deltaTime; //Calculate our current acceleration.
				
				// Drag rises by 0.1 per tick while acceleration exceeds the limit, then falls back
				// by 0.1 per tick to no lower than 0.1.
				if (myAccel > maxAcceleration) { //If our current acceleration is higher than max acceleration, add a drag to limit the car's acceleration. 
					
					body.drag = body.drag + 0.1f;
					
				} else {
					
					if (body.drag > 0.1f) { 
						
						body.drag = body.drag - 0.1f;
						
					}
					
				}
				
				// Drag never drops below speed / 125. At speed 25, for example, the floor is 0.2.
				if (body.drag < speed / 125f) {
					
					body.drag = speed / 125f;
					
				}
				
			}
			
			lastSpeed = speed;

			yield return shortWait;
		}
	}
	
	//Passing to true allows the light to start blinking.
	void OnTurnRight (bool isTurning)
	{
		if (turnRightLight != null) {
			if (isTurning) {
				// Each call starts a new blink coroutine, and all of them run until blinking is
				// cleared.
				StartCoroutine (LightBlinking (turnRightLight, true));
			} else {
				// blinking is shared by both sides, so switching either signal off also ends a
				// blink started on the other side.
				blinking = false;
				turnRightLight.SetActive (false);

				if (hasTrailer && turnRightLightTraier) {
					turnRightLightTraier.SetActive (false);
				}
			}

		}
	}
	//Passing to true allows the light to start blinking.
	void OnTurnLeft (bool isTurning)
	{
		if (turnLeftLight != null) {
			if (isTurning) {
				StartCoroutine (LightBlinking (turnLeftLight, false));
			} else {
				blinking = false;
				turnLeftLight.SetActive (false);

				if (hasTrailer && turnLeftLightTraier) {
					turnLeftLightTraier.SetActive (false);
				}
			}
			
		}
	}
	
	IEnumerator LightBlinking (GameObject blinkingLight, bool isRight)
	{

		blinking = true;
		
		while (blinking) {
			
			// Toggles the light every 0.2 s, and the trailer's signal on the same side follows it.
			if (blinkingLight.activeSelf) {

				blinkingLight.SetActive (false);

				if (hasTrailer) {
					if (isRight && turnRightLightTraier) {
						turnRightLightTraier.SetActive (false);
					} else if (!isRight && turnLeftLightTraier) {
						turnLeftLightTraier.SetActive (false);
					}
				}

			} else {

				blinkingLight.SetActive (true);

				if (hasTrailer) {
					if (isRight && turnRightLightTraier) {
						turnRightLightTraier.SetActive (true);
					} else if (!isRight && turnLeftLightTraier) {
						turnLeftLightTraier.SetActive (true);
					}
				}

			}
			
			yield return waitforseconds;
			
		}
		
		// Once blinking stops, the light and both trailer signals are left off.
		blinkingLight.SetActive (false);

		if (hasTrailer) {
			if (turnRightLightTraier) {
				turnRightLightTraier.SetActive (false);
			} 
			if (turnLeftLightTraier) {
				turnLeftLightTraier.SetActive (false);
			}
		}

	}

	bool isFar;
	bool isFarSet;
	bool isCloseSet;
	//Deactive not necesserly components.
	//This will improve CPU performance of traffic cars.
	void Far ()
	{
		// The isFarSet and isCloseSet flags make each switch run only once until the other state
		// is entered. isFar also skips braking, wheel spin, drag control and crash detection.
		if (!isFarSet) {
			
			isFarSet = true;
			isCloseSet = false;
			isFar = true;

			if (activeShadow) {
				
				transform.Find ("Shadow").GetComponent<LostPolygon.SwiftShadows.SwiftShadow> ().enabled = false;
				
			}
			
			transform.Find ("Wheels").gameObject.SetActive (false);
			transform.Find ("Lights").gameObject.SetActive (false);
			trafficAI.staticPlayerSensorLenght = true;
			// The sensor is given a fixed box while far away and is disabled. The AI is told its
			// length is static.
			transform.Find ("Player Sensor").GetComponent<BoxCollider> ().size = new Vector3 (2.85f, 1.95f, 7f);
			transform.Find ("Player Sensor").GetComponent<BoxCollider> ().center = new Vector3 (0f, 0.98f, 3f);
			transform.Find ("Player Sensor").gameObject.SetActive (false);


			if (hasTrailer) {
				trailer.transform.Find ("Wheel").gameObject.SetActive (false);
				trailer.transform.Find ("Shadow").GetComponent<LostPolygon.SwiftShadows.SwiftShadow> ().enabled = false;
			}
			
		}
	}

	//Reactive components.
	void Close ()
	{
		if (!isCloseSet) {
			
			isCloseSet = true;
			
			isFarSet = false;
			isFar = false;
			
			if (activeShadow) {
				
				transform.Find ("Shadow").GetComponent<LostPolygon.SwiftShadows.SwiftShadow> ().enabled = true;
				
			}

			transform.Find ("Wheels").gameObject.SetActive (true);
			transform.Find ("Lights").gameObject.SetActive (true);
			transform.Find ("Player Sensor").gameObject.SetActive (true);
			trafficAI.staticPlayerSensorLenght = false;

			// Night lights follow the sky's IsNight only at the moment the car becomes close, and
			// only if Init and its sky exist.
			if (init && init.sky) {
				if (init.sky.IsNight) {
					transform.Find ("Lights/Night").gameObject.SetActive (true);
					if (hasTrailer) {
						trailer.transform.Find ("Lights/Night").gameObject.SetActive (true);
					}
				} else {
					transform.Find ("Lights/Night").gameObject.SetActive (false);
					if (hasTrailer) {
						trailer.transform.Find ("Lights/Night").gameObject.SetActive (false);
					}
				}
			}

			if (hasTrailer) {
				trailer.transform.Find ("Wheel").gameObject.SetActive (true);
				trailer.transform.Find ("Shadow").GetComponent<LostPolygon.SwiftShadows.SwiftShadow> ().enabled = true;
			}
		}
	}
	
	
	public void BrakeLight (float brakeInput)
	{
		//Enables/Disables brake lights.
		if (brakeLigths != null) {
			
			// The brake light shows only when the input equals brakeTorque in full. That happens
			// when the AI brake is 1 or the car has crashed, and a partial brake leaves the light
			// off.
			if (brakeInput != brakeTorque) {
				brakeLigths.SetActive (false);
			} else {
				brakeLigths.SetActive (true);
			}
		}
	}
	float rotation;
	Vector3 rotationAmount;
	void RotateVisualWheels ()
	{
		// Wheels stay still at flat speeds of 1 or less.
		if(mySpeed <= 1)
			return;
		// Front wheels get an absolute angle built from the rotation so far, with steering of up
		// to ±55 degrees. Rear and trailer wheels are turned by the step for this tick only.
		float wheelSteering = 55 * Mathf.Clamp(steering, -1, 1);
		float wheelRotation = (mySpeed) * 0.05f;
		rotation += wheelRotation;
		rotationAmount = Vector3.right * wheelRotation * Mathf.Rad2Deg;
		for(int i=0; i<frontWheels.Length; i++)
		{
			frontWheels[i].localEulerAngles = new Vector3(rotation * Mathf.Rad2Deg, wheelSteering, 0);
		}
		for(int i=0; i<rearWheels.Length; i++)
		{
			rearWheels[i].Rotate(rotationAmount);
		}
		if(hasTrailer){
			for(int i=0; i<trailerWheels.Length; i++)
			{
				trailerWheels[i].Rotate(rotationAmount);
			}
		}
	}

	void SuperSimplePhysicsUpdate(float throttle, float steering) {
		velo = body.velocity;
		tempVec = new Vector3(velo.x, 0f, velo.z); //Get the car's real velocity and ignore the Y axis.
		flatVelo = tempVec;
		
		//Calculate the direction the car is currently going.
		dir = myTransform.TransformDirection(Vector3.forward);
		
		//Get the car's direction and ignore the Y axis.
		tempVec = new Vector3(dir.x, 0f, dir.z);
		flatDir = Vector3.Normalize(tempVec);
		
		// The dot product with the car's right axis gives the sideways part of the flat velocity.
		// The impulse below pushes against that part.
		slideSpeed = Vector3.Dot (myTransform.right, flatVelo); //Calculate how fast we are slipping/sliding.
		
		mySpeed = flatVelo.magnitude; //Get the magnitude of the car's flat velocity. (In other words, how fast are we currently going).

		engineForce = flatDir * (EngineTorque*10f*throttle) * body.mass; //Calculate the force the engine should be generating taking in mind the car's direction.
		
		// Grip goes from 100 at standstill to carGrip at a flat speed of 50, where mySpeed × 0.02
		// reaches 1, and stays at carGrip above that.
		actualGrip = Mathf.Lerp (100f, carGrip, mySpeed*0.02f); //Calculate grip based upon the distance traveled.
		
		// The friction grows with sliding speed, mass, gravity and grip. UpdateCar applies only 5%
		// of it each tick.
		impulse = myTransform.right * (-slideSpeed * body.mass * Mathf.Abs (Physics.gravity.y) * actualGrip); //Calculate the friction impulse to apply to the car.
	}


	float _throttle;
	public void OnAIUpdate (float steering, float brake, float throttle, bool isUpSideDown)
	{
		upSideDown = isUpSideDown;
		this.steering = steering;
		float currentBrake = brakeTorque * brake;
		float currentForce = EngineTorque * throttle;

		if (crashed) {
			currentBrake = brakeTorque * 1;
			throttle = 0;
			steering = 0;
		}

		BrakeLight (currentBrake);
		_throttle = throttle;

		// Any braking sets the brake level to 1 at once, after the clamp. Releasing lowers it by
		// 0.05 per AI update, so a full release takes 20 updates.
		if (currentBrake != 0) {
			this.brake = this.brake + 1f;
		} else {
			this.brake = this.brake - 0.05f;
		}

		this.brake = Mathf.Clamp01 (this.brake);
	}

	public void UpdateCarSpeed (out float carSpeed)
	{
		localspeed = myTransform.InverseTransformDirection (body.velocity);
		// This is the length of the local velocity, so it counts vertical motion too. It also sets
		// the speed field used for acceleration, drag and trailer steering.
		speed = carSpeed = localspeed.magnitude;
	}

	void OnCollisionEnter (Collision col)
	{
		if (carCanCrash) {
			if (col.collider.gameObject.layer == 8 || col.collider.tag == "TrafficCar" || col.collider.tag == "World" || col.collider.tag == "Props") {

				// Crashes need a qualifying layer or tag, an impact faster than minSpdForCrash,
				// and a car that is not far away. After a crash, UpdateCar stops applying forces.
				if (col.relativeVelocity.magnitude > minSpdForCrash && !isFar) {
					crashed = true;
					if (trafficAI != null) {
						trafficAI.crashed = true;
					}
				}
			} 
		}		
	}


	static WaitForSeconds waitforseconds = new WaitForSeconds(0.2f);
	WaitForSeconds shortWait = new WaitForSeconds (0.04f);
}
