/*
 * Eases the camera toward one of several preset positions each frame and aims it at a shared
 * target that glides between paired target points. Pressing c picks the next pair, wrapping to the
 * first, and escape quits.
 */
using UnityEngine;

[System.Serializable]
public class MoveCamera : MonoBehaviour
{
	public Transform[] camaraPos;
	public Transform[] camaraTarget;
	public Transform fixedTarget;
	public GUISkin Skin;
	private int nextTarget = 0;

	public void Start ()
	{
		fixedTarget.position = camaraTarget[0].position;
		transform.position = camaraPos[0].position;
		transform.rotation = camaraPos[0].rotation;
	}
	
	public void Update ()
	{
		if (Input.GetKeyDown("c")) { 
			// camaraPos and camaraTarget share this index, so camaraPos needs at least as many
			// entries as camaraTarget.
			if (nextTarget < camaraTarget.Length - 1) {
				nextTarget = nextTarget + 1;
			} else {
				nextTarget = 0;
			}
		}
		// Each frame covers 5% of the remaining gap: 10 units away moves 0.5, so motion slows near
		// the goal.
		transform.rotation = Quaternion.Lerp (transform.rotation, camaraPos[(nextTarget)].rotation, 0.05f);
		transform.position = Vector3.Lerp (transform.position, camaraPos[(nextTarget)].position, 0.05f);
		fixedTarget.position = Vector3.Lerp (fixedTarget.position, camaraTarget[(nextTarget)].position, 0.05f);
		transform.LookAt (fixedTarget);
		if (Input.GetKey("escape")) Application.Quit(); 
	}
	public void OnGUI () {
		GUI.skin = Skin;
	}
}
