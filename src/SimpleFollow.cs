/*
 * Moves this object toward the target plus an offset each frame, while three on-screen sliders
 * edit that offset live.
 */
using UnityEngine;
[System.Serializable]
public class SimpleFollow : MonoBehaviour
{
		public Transform targetObject;
		public float offsetX = 7;
		public float offsety = 6; 
		public float offsetz = 5.5f; 
		
		public void Update ()
		{
				Vector3 Offset = new Vector3 (offsetX, offsety, offsetz);
				// The factor Time.deltaTime*2 closes about twice the gap per second; at 60 frames
				// each frame covers about 3.3%.
				transform.position = Vector3.Lerp (transform.position, targetObject.position + Offset, Time.deltaTime * 2);
		}
		 public void OnGUI () 
		{	
			// Sliders stack 15 pixels apart at the bottom right; X and Z span -100 to 100, Y -1 to
			// 50.
			offsetX = GUI.HorizontalSlider( new Rect(Screen.width - 140,Screen.height - 60,128,15), offsetX, -100, 100);
			GUI.Label( new Rect(Screen.width - 250,Screen.height - 65,145,30),"X: "+ offsetX);
			offsety = GUI.HorizontalSlider( new Rect(Screen.width - 140,Screen.height - 45,128,15), offsety, -1, 50);
			GUI.Label( new Rect(Screen.width - 250,Screen.height - 50,145,30),"Y: "+ offsety);
			offsetz = GUI.HorizontalSlider( new Rect(Screen.width - 140,Screen.height - 30,128,15), offsetz, -100, 100);
			GUI.Label( new Rect(Screen.width - 250,Screen.height - 35,145,30),"Z: "+ offsetz);
		}
}
