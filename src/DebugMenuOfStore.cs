/*
 * A store debug panel in which each of four buttons switches the state machine to one store
 * screen. Each button serializes a one-entry dictionary with JsonWriter and passes it to
 * XcodeToUnity.ChangeState. The enum value is stored as a string, so the payload reads
 * {"state":"N"} with the number quoted. SetPosition runs at the start of every pass, before the
 * buttons are added.
 */
using UnityEngine;
using JsonFx.Json;
using System.Collections.Generic;
using System.Collections;

public class DebugMenuOfStore : DebugMenu {
	
	public DebugMenuOfStore() : base("Store") {
	}

	public override void OnGui () {
		SetPosition(0, 10);

		if(addButton("uimerge")) {
			IDictionary<string,string> data = new Dictionary<string,string>();
			data.Add("state",""+(int)StateMachine.StateName.STORE_MERGE);
			string jsonData = JsonWriter.Serialize(data);
			XcodeToUnity.Instance.ChangeState(jsonData);
		}

		if(addButton("store")) {
			IDictionary<string,string> data = new Dictionary<string,string>();
			data.Add("state",""+(int)StateMachine.StateName.STORE_LIST);
			string jsonData = JsonWriter.Serialize(data);
			XcodeToUnity.Instance.ChangeState(jsonData);
		}

		if(addButton("single")) {
			IDictionary<string,string> data = new Dictionary<string,string>();
			data.Add("state",""+(int)StateMachine.StateName.STORE_SINGLE);
			string jsonData = JsonWriter.Serialize(data);
			XcodeToUnity.Instance.ChangeState(jsonData);
		}
		if(addButton("multi")) {
			IDictionary<string,string> data = new Dictionary<string,string>();
			data.Add("state",""+(int)StateMachine.StateName.STORE_MULTI);
			string jsonData = JsonWriter.Serialize(data);
			XcodeToUnity.Instance.ChangeState(jsonData);
		}
	}


}
