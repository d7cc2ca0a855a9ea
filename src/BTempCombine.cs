/*
 * At Start, merges every MeshFilter mesh under this object into one new mesh on this object's
 * MeshFilter, baking in each source's localToWorldMatrix, and deactivates the sources.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class BTempCombine : MonoBehaviour 
{
	#region UnityMessages
	void Start () 
    {
        // GetComponentsInChildren includes this object's own MeshFilter, so the loop also
        // deactivates this object; the SetActive(true) at the end turns it back on.
        MeshFilter[] theseChildMeshes = GetComponentsInChildren<MeshFilter>();
        CombineInstance[] combine = new CombineInstance[theseChildMeshes.Length];
        for (int i = 0; i < theseChildMeshes.Length; i++)
        {
            combine[i].mesh = theseChildMeshes[i].sharedMesh;
            combine[i].transform = theseChildMeshes[i].transform.localToWorldMatrix;
            theseChildMeshes[i].gameObject.SetActive(false);
        }
        transform.GetComponent<MeshFilter>().mesh = new Mesh();
        transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
        transform.gameObject.SetActive(true);
	}
	#endregion
}
