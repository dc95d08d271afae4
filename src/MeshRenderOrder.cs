/*
 * Each Update stores the renderer's sortingOrder in sortReadOrderId and then overwrites it with
 * sortWriteOrderId. A value set through SortOrderId therefore lasts only until the next Update.
 * Without a MeshRenderer, SortOrderId reads 0.
 */
using UnityEngine;

public class MeshRenderOrder : MonoBehaviour { 

	public int sortReadOrderId;
	public int sortWriteOrderId;
	public MeshRenderer mMeshRenderer;
	public int SortOrderId  
	{
		get
		{
			if(this.mMeshRenderer != null)
			{
				return this.mMeshRenderer.sortingOrder;
			}
			return 0;
		}
		set
		{
			if(mMeshRenderer != null)
			{
				this.mMeshRenderer.sortingOrder = value;
			}
		}
	}
	// Use this for initialization
	void Awake () {
		this.mMeshRenderer = gameObject.GetComponent<MeshRenderer> ();
	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(mMeshRenderer != null)
		{
			sortReadOrderId = this.mMeshRenderer.sortingOrder;
			this.mMeshRenderer.sortingOrder = this.sortWriteOrderId;
		}
	}
}
