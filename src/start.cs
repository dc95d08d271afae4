/*
 * Three seconds after the scene starts, it sends the database and asset-bundle storage paths as a
 * JSON string to initialize the resource manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class start : MonoBehaviour {

	private IEnumerator wiatForStart()
	{
		yield return new WaitForSeconds (3.0f);

		IDictionary<string, string> json = new Dictionary<string, string> ();
		json.Add ("dbpath","/data/data/com.bravenix.moment/files/");
		json.Add ("packagepath","/storage/emulated/0/.com.bravenix.moment/assets/bundles/");
		XcodeToUnity.Instance.InitResourceManager (JsonWriter.Serialize(json));
	}

	// Use this for initialization
	void Start () {
		StartCoroutine(wiatForStart());
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
