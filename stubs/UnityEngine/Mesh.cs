// Stand-in for the Unity engine: UnityEngine.Mesh and MeshFilter (vertex data holders). Draws nothing; plays nothing.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] mVertices = new Vector3[0];
		Vector2[] mUv = new Vector2[0];
		int[] mTriangles = new int[0];

		// The MeshFilter that made this mesh as its own copy (see MeshFilter.mesh).
		internal MeshFilter owner;

		public Mesh()
		{
		}

		public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])mUv.Clone(); } set { mUv = (Vector2[])value.Clone(); } }

		// Assigning triangles recalculates the bounds, as in Unity.
		public int[] triangles
		{
			get { return (int[])mTriangles.Clone(); }
			set
			{
				mTriangles = (int[])value.Clone();
				RecalculateBounds();
			}
		}

		public Bounds bounds { get; set; }

		public void Clear()
		{
			mVertices = new Vector3[0];
			mUv = new Vector2[0];
			mTriangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (mVertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(mVertices[0], Vector3.zero);
			for (int i = 1; i < mVertices.Length; i++)
				b.Encapsulate(mVertices[i]);
			bounds = b;
		}

		public void Optimize()
		{
		}

		internal Mesh Copy()
		{
			Mesh m = new Mesh();
			m.name = name;
			m.mVertices = mVertices;
			m.mUv = mUv;
			m.mTriangles = mTriangles;
			m.bounds = bounds;
			return m;
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh mSharedMesh;

		public Mesh sharedMesh { get { return mSharedMesh; } set { mSharedMesh = value; } }

		// The filter's own copy of its mesh, made on first access (a new empty mesh if there is none).
		public Mesh mesh
		{
			get
			{
				if (mSharedMesh == null || mSharedMesh.owner != this)
				{
					Mesh m = mSharedMesh == null ? new Mesh() : mSharedMesh.Copy();
					if (mSharedMesh != null)
						m.name = mSharedMesh.name + " Instance";
					m.owner = this;
					mSharedMesh = m;
				}
				return mSharedMesh;
			}
			set { mSharedMesh = value; }
		}
	}
}
