/*
 * Holds one skid-mark section: intensity, centre, surface normal, left and right points, and an
 * index starting at -1.
 */
using UnityEngine;

[System.Serializable]
public class markSection {
	
	public float intensity = 0;
	public Vector3 pos ;
	public Vector3 normal ;
	public Vector3 posl ;
	public Vector3 posr ;
	public int lastIndex = -1;

}
