// Stand-in for the Unity engine (UnityEngine.Mesh, MeshFilter, CombineInstance): meshes hold no geometry; combining keeps the count of parts.
namespace UnityEngine {
	public class Mesh : Object {
		/// <summary>Stand-in record: how many meshes CombineMeshes merged.</summary>
		public int CombinedCount;
		public void CombineMeshes(CombineInstance[] combine) { CombinedCount = combine.Length; }
	}

	public struct CombineInstance {
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;
		public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
	}
}
