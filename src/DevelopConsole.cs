/*
 * Runs developer console commands typed as space-separated words. The first word picks a handler
 * from mCommandMap, and the whole word array is passed to it. When the map is empty, Parser first
 * calls Bind, which registers only "enable". "enable true" adds the debug commands state, s, mask
 * and viode. Any other value clears the map, so the next Parser call rebinds only "enable".
 * Unknown command words are ignored without any message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using JsonFx.Json;

public class DevelopConsole
{
    /// <summary>
    /// Handlers receive every word, with the command name at index 0 and its arguments from index
    /// 1.
    /// </summary>
    public delegate void execute(string[] parameters);

    Dictionary<string, execute> mCommandMap = new Dictionary<string, execute>();

    private void Bind()
    {
        mCommandMap.Add("enable", (string[] parameters) =>
        {
            // Expects a second word, as in "enable true".
            if (parameters[1].Equals("true"))
            {
                mCommandMap.Add("state", (string[] data) =>
                {
                    // Logs the running state machine's current state name at error level so it
                    // appears in error-filtered logs.
                    Log.E("current state = " + FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME);
                });
                mCommandMap.Add("s", (string[] data) =>
                {
                    switch (data[1])
                    {
                        case "text":
                            // "s text" flips the global flag that ErrorHandle exposes for showing
                            // text ranges.
                            ErrorHandle.isShowTextRange = !ErrorHandle.isShowTextRange;
                            break;
                        case "logo":
                            // "s logo" moves the object named logo between the Default and Hide
                            // layers, so each call toggles it.
                            if(GameObject.Find("logo").layer == LayerMask.NameToLayer("Default"))
                            {
                                GameObject.Find("logo").layer = LayerMask.NameToLayer("Hide");
                            }
                            else
                            {
                                GameObject.Find("logo").layer = LayerMask.NameToLayer("Default");
                            }
                            break;
                    }
                });
                mCommandMap.Add("mask", (string[] data) =>
                {
                    switch (data[1])
                    {
                        case "show":
                            Dictionary<string, string> maskData = new Dictionary<string, string>();
                            maskData.Add("file", "/sdcard/DCIM/mask.png");
                            // The native side receives JSON such as
                            // {"file":"/sdcard/DCIM/mask.png"}, and "hide" sends an empty file
                            // value.
                            XcodeToUnity.Instance.SetBackgroundMask(JsonWriter.Serialize(maskData));
                            break;
                        case "hide":
                            Dictionary<string, string> hideMaskData = new Dictionary<string, string>();
                            hideMaskData.Add("file", string.Empty);
                            XcodeToUnity.Instance.SetBackgroundMask(JsonWriter.Serialize(hideMaskData));
                            break;
                    }
                });
                mCommandMap.Add("viode", (string[] data) =>
                {
                    // "viode 3" reads /sdcard/DCIM/video_3.info and passes its text to the native
                    // background setter, and a missing file does nothing.
                    string infoPath = string.Format("/sdcard/DCIM/video_{0}.info", data[1]);
                    if (File.Exists(infoPath))
                    {
                        string info = File.ReadAllText(infoPath);
                        XcodeToUnity.Instance.setBackgroundInfo(info);
                    }
                });
                Log.E("debug enable");
            }
            else
            {
                // Clearing also removes "enable", so the next Parser call finds the map empty and
                // calls Bind again.
                mCommandMap.Clear();
            }
        });
    }

    public void Parser(string value)
    {
        if(mCommandMap.Count == 0)
        {
            Bind();
        }
        execute exec;
        // Splits on single spaces, so two spaces in a row produce an empty word.
        string[] data = value.Split(' ');
        if(mCommandMap.TryGetValue(data[0], out exec))
        {
            exec.Invoke(data);
        }
    }
}
