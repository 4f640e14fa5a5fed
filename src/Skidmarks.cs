/*
 * Lays the skid marks: keeps the last maxMarks sections in a ring, the oldest overwritten first,
 * and draws on this object's MeshFilter one quad from each section to the one it continues.
 */
using UnityEngine;

[System.Serializable]
public class Skidmarks : MonoBehaviour
{
	public int maxMarks = 1024;
	public float markWidth = 0.275f;
	private markSection[] skidmarks;
	private int numMarks = 0;
	private bool updated = false;

	public void Start ()
	{
		skidmarks = new markSection[maxMarks];
		for (int i = 0; i < maxMarks; i++) skidmarks[i] = new markSection();
	}

	// Returns the section's index, which the wheel hands back as lastIndex to continue the mark;
	// lastIndex -1 starts a new mark.
	public int AddSkidMark (Vector3 pos, Vector3 normal, float intensity, int lastIndex)
	{
		int index = numMarks % maxMarks;
		markSection curr = skidmarks[index];
		curr.pos = pos;
		curr.normal = normal;
		curr.intensity = Mathf.Clamp01(intensity);
		curr.lastIndex = lastIndex;
		if (lastIndex != -1) {
			markSection last = skidmarks[lastIndex];
			Vector3 xDir = Vector3.Cross(pos - last.pos, normal).normalized * (markWidth * 0.5f);
			curr.posl = pos + xDir;
			curr.posr = pos - xDir;
			// The first section of a mark gets its sides from the section that continues it.
			if (last.lastIndex == -1) {
				last.posl = last.pos + xDir;
				last.posr = last.pos - xDir;
			}
		}
		numMarks++;
		updated = true;
		return index;
	}

	// Marks are added in FixedUpdate; the mesh is rebuilt once a frame, after them.
	public void Update ()
	{
		if (!updated) return;
		updated = false;
		UpdateSkidmarksMesh();
	}

	public void UpdateSkidmarksMesh ()
	{
		int quads = 0;
		foreach (markSection curr in skidmarks) if (curr.lastIndex != -1) quads++;
		Vector3[] vertices = new Vector3[quads * 4];
		Color[] colors = new Color[quads * 4];
		int[] triangles = new int[quads * 6];
		int[] quad = { 0, 2, 1, 2, 3, 1 };
		int q = 0;
		foreach (markSection curr in skidmarks) {
			if (curr.lastIndex == -1) continue;
			markSection last = skidmarks[curr.lastIndex];
			vertices[q * 4] = last.posl;
			vertices[q * 4 + 1] = last.posr;
			vertices[q * 4 + 2] = curr.posl;
			vertices[q * 4 + 3] = curr.posr;
			colors[q * 4] = colors[q * 4 + 1] = new Color(0, 0, 0, last.intensity);
			colors[q * 4 + 2] = colors[q * 4 + 3] = new Color(0, 0, 0, curr.intensity);
			for (int i = 0; i < 6; i++) triangles[q * 6 + i] = q * 4 + quad[i];
			q++;
		}
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.triangles = triangles;
	}
}
