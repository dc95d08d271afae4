using UnityEngine;

public class AlphaAnimation : MonoBehaviour 
{
	public float alpha;
	// Use this for initialization
	void Start () 
	{
		Color color =GetComponent<Renderer>().material.color;
		color.a = alpha;
		GetComponent<Renderer>().material.color = color;
		
	}
	
	// Update is called once per frame
	void Update () 
	{
	// Alpha is written every frame, so changes to the field take effect live and overwrite any
	// other alpha change.
	Color color =GetComponent<Renderer>().material.color;
		color.a = alpha;
		GetComponent<Renderer>().material.color = color;
	}
}
