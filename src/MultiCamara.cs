/*
 * Keeps one listed camera object active, starting with the first and advancing on each press of c,
 * wrapping back to the first after the last.
 */
using UnityEngine;
 
[System.Serializable]
public class MultiCamara : MonoBehaviour
 {
 
	public GameObject[] cameras;
	public int camaraActiva =0;
	private GameObject myLight;
	private bool realShadows = false;
	private bool motionBlur = false;
	private GameObject blobShadow;
 
	public void Start ()
	{
		foreach (GameObject ua in cameras) { ua.active = false; }
		cameras[0].active = true;
		cambioCamara();
		myLight = GameObject.Find("MainLight");
	}
 
	public void Update()
	{
 
		if (Input.GetKeyDown("c")) 
		{
			if (camaraActiva < cameras.Length-1) 
			{
				camaraActiva++;
				cambioCamara();
			}
			else
			{
				camaraActiva = 0;
				cambioCamara();
			}
		}		
	}
	
	public void cambioCamara()
	{
		// Turning all off first clears the previous camera whatever its index was.
		foreach (GameObject ua in cameras) { ua.active = false; }
		cameras[(camaraActiva)].active = true;
	}
	
	public void OnGUI () {

	}

 }
