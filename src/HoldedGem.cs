/*
 * Keeps a dragged gem model under the pointer and swaps its mesh to match the gem's color.
 */
using UnityEngine;

/// <summary>
/// class used to draw a gem while dragging it
/// </summary>
public class HoldedGem : MonoBehaviour {

    public Mesh meshRed;
    public Mesh meshGreen;
    public Mesh meshBlue;
    public Mesh meshYellow;

    public LayerMask mask;

    public float offset;
	
	void Update ()
    {
        RaycastHit hit = new RaycastHit();
        //raycast on mouse position
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000, mask))
        {
            //follow the point of impact
            Vector3 pos = hit.point;
            // The gem floats at height offset and is pushed 0.4 times offset along z; with offset
            // 2 it sits at y 2, 0.8 further in z than the hit. Without a hit it stays where it
            // was.
            pos.y = offset;
            pos.z += offset*0.4f;
            transform.position = pos;
        }
	}

    public void setColor(GemColor color)
    {
        //sets its mesh
        MeshFilter meshFilter = GetComponentInChildren<MeshFilter>();
        switch (color)
        {
            case GemColor.Red:
                meshFilter.mesh = meshRed;
                break;
            case GemColor.Green:
                meshFilter.mesh = meshGreen;
                break;
            case GemColor.Blue:
                meshFilter.mesh = meshBlue;
                break;
            case GemColor.Yellow:
                meshFilter.mesh = meshYellow;
                break;
            // Any other color clears the mesh, leaving nothing visible.
            default:
                meshFilter.mesh = null;
                break;
        }
    }
}
