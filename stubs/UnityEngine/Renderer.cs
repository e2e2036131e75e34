// Stand-in for the Unity engine: UnityEngine.Renderer and MeshRenderer (material holders, bounds). Draws nothing; plays nothing.
namespace UnityEngine
{
	/// <summary>
	/// Holds a renderer's materials and world bounds as data only. On first read, material and
	/// materials swap each shared entry for a copy this renderer owns. bounds maps the eight
	/// corners of the mesh or text box into a world box.
	/// </summary>
	public class Renderer : Component
	{
		Material[] mSharedMaterials = new Material[0];

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		public Material sharedMaterial
		{
			get { return mSharedMaterials.Length > 0 ? mSharedMaterials[0] : null; }
			set
			{
				if (mSharedMaterials.Length == 0)
					mSharedMaterials = new Material[1];
				mSharedMaterials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])mSharedMaterials.Clone(); }
			set { mSharedMaterials = (Material[])value.Clone(); }
		}

		// The renderer's own copy of its material, made on first access (shared with nobody).
		public Material material
		{
			get
			{
				if (mSharedMaterials.Length == 0 || mSharedMaterials[0] == null)
					return null;
				return Own(0);
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[mSharedMaterials.Length];
				for (int i = 0; i < result.Length; i++)
					result[i] = mSharedMaterials[i] == null ? null : Own(i);
				return result;
			}
			set { sharedMaterials = value; }
		}

		Material Own(int index)
		{
			Material m = mSharedMaterials[index];
			if (m.owner != this)
			{
				m = new Material(m);
				m.name = mSharedMaterials[index].name + " (Instance)";
				m.owner = this;
				mSharedMaterials[index] = m;
			}
			return m;
		}

		// World box of the mesh (MeshFilter) or the text (TextMesh) on this object.
		public Bounds bounds
		{
			get
			{
				Bounds local;
				MeshFilter filter = GetComponent<MeshFilter>();
				TextMesh text = GetComponent<TextMesh>();
				if (filter != null && filter.sharedMesh != null)
					local = filter.sharedMesh.bounds;
				else if (text != null)
					local = text.LocalBounds();
				else
					return new Bounds(transform.position, Vector3.zero);
				Vector3 lo = local.min, hi = local.max;
				Bounds result = new Bounds(transform.TransformPoint(lo), Vector3.zero);
				for (int i = 1; i < 8; i++)
					result.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z)));
				return result;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}
}
