using UnityEngine;

public class Shadow : MonoBehaviour {
	public Vector3 offset;
	public Transform baseObject;
	public MeshFilter filter;

	private MeshRenderer _renderer;
	// Use this for initialization
	void Start () {
		_renderer = GetComponentInChildren<MeshRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
		// The shadow renderer is shown only while the filter has a mesh.
		_renderer.enabled = filter.sharedMesh;
		transform.rotation = Quaternion.Euler(90, 0, 0);
		// Moves the parent to follow the base object on x and z at height zero, plus offset.
		transform.parent.position = offset + new Vector3(baseObject.position.x, 0, baseObject.position.z);
	}
}
