// Stand-in for the car-physics package. Vehicle physics is not rebuilt: plain behaviours with only what the race scripts touch.
using UnityEngine;

public class MobileCarController : MonoBehaviour { }

public class CarDynamics : MonoBehaviour { }

public class Axles : MonoBehaviour { }

public class Drivetrain : MonoBehaviour
{
	// speed in metres per second
	public float velo;
}

public class CarCameras : MonoBehaviour
{
	public int rotationAnimation;
}

public class CarCamerasController : MonoBehaviour
{
	public GameObject[] cameras;
	public int currentCamera;

	public void NextCamera() { currentCamera = (currentCamera + 1) % cameras.Length; }
	public void ResetCamera() { currentCamera = 0; }
}

// the race scripts reach it only by name: GetComponent("ReplayManager") and the tag "ReplayManager"
public class ReplayManager : MonoBehaviour
{
	public bool recording = true;

	void stopRec() { recording = false; }
}
