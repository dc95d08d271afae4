// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer and MeshFilter: what they hold (nothing is drawn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		Material[] mMaterials = new Material[0];
		// material/materials give this renderer its own copies once, as in Unity.
		bool mInstanced;

		public Material material
		{
			get
			{
				Instance();
				return mMaterials.Length > 0 ? mMaterials[0] : null;
			}
			set
			{
				SetFirst(value);
				mInstanced = true;
			}
		}

		public Material[] materials
		{
			get
			{
				Instance();
				return (Material[])mMaterials.Clone();
			}
			set
			{
				mMaterials = value == null ? new Material[0] : (Material[])value.Clone();
				mInstanced = true;
			}
		}

		void SetFirst(Material m)
		{
			if (mMaterials.Length == 0)
				mMaterials = new Material[1];
			mMaterials[0] = m;
		}

		void Instance()
		{
			if (mInstanced)
				return;
			mInstanced = true;
			for (int i = 0; i < mMaterials.Length; i++)
			{
				if (mMaterials[i] != null)
				{
					Material copy = (Material)Instantiate(mMaterials[i]);
					copy.name = mMaterials[i].name + " (Instance)";
					mMaterials[i] = copy;
				}
			}
		}

		internal override void OnCloned(Component source)
		{
			mInstanced = false;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
		public bool updateWhenOffscreen;
	}

	public class MeshFilter : Component
	{
		Mesh mMesh;
		bool mInstanced;

		// This filter's own copy of the shared mesh (a new empty mesh when there is none).
		public Mesh mesh
		{
			get
			{
				if (mMesh == null)
				{
					mMesh = new Mesh();
					mInstanced = true;
				}
				if (!mInstanced)
				{
					mMesh = (Mesh)Instantiate(mMesh);
					mInstanced = true;
				}
				return mMesh;
			}
			set
			{
				mMesh = value;
				mInstanced = true;
			}
		}

		internal override void OnCloned(Component source)
		{
			mInstanced = false;
		}
	}
}
