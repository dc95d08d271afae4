using UnityEngine;

public class AlphaAnimation : MonoBehaviour 
{
	public float alpha;
	// Use this for initialization
	void Start () 
	{
		Color temp =GetComponent<Renderer>().material.color;
		temp.a = alpha;
		GetComponent<Renderer>().material.color = temp;
		
	}
	
	// Update is called once per frame
	void Update () 
	{
	// Alpha is written every frame, so changes to the field take effect live and overwrite any
	// other alpha change.
	Color temp =GetComponent<Renderer>().material.color;
		temp.a = alpha;
		GetComponent<Renderer>().material.color = temp;
	}
}
