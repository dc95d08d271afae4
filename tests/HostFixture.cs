using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine;
using Xunit;
using com.bravenix.moment.framework.unity;

/// <summary>
/// A started program for one test: a fresh temporary data folder (empty, or a copy of the host's
/// sample folder), HostScene.Start on it, the callbacks it made and the errors it logged.
/// </summary>
public sealed class HostFixture : IDisposable
{
	public readonly string Folder;
	public readonly List<string> Errors = new List<string>();

	public HostFixture() : this(false) { }

	public HostFixture(bool sample) : this(sample ? Path.Combine(RepoRoot(), "stubs", "Host", "sample") : null) { }

	// tests/data/<name> as copied to the test output.
	public static string Data(string name) { return Path.Combine(AppContext.BaseDirectory, "data", name); }

	// Starts on a copy of that data folder (null: an empty folder).
	public HostFixture(string copyFrom)
	{
		Folder = Path.Combine(Path.GetTempPath(), "hosttest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Folder);
		if (copyFrom != null)
			Copy(copyFrom, Folder);
		Debug.Logged += OnLogged;
		HostScene.Start(Folder);
	}

	void OnLogged(string type, string message)
	{
		if (type == "error")
			Errors.Add(message);
	}

	public string PackageFolder { get { return Path.Combine(Folder, "packages"); } }

	public void Send(string method, string json) { HostScene.Send(method, json); }

	// args: a dictionary or an anonymous object, sent as JSON.
	public void Send(string method, object args) { HostScene.Send(method, JsonSerializer.Serialize(args)); }

	public void Step(int frames = 1) { HostScene.Step(frames); }

	public void Touch(string phase, float x, float y, int finger = 0) { HostScene.Touch(phase, x, y, finger); }

	// The recorded callbacks to the Android app with that name, oldest first.
	public List<UnityToAndroid.Call> Calls(string name)
	{
		return UnityToAndroid.Calls.FindAll(c => c.Name == name);
	}

	// Steps until a callback with that name comes back (or maxFrames pass); true if it came.
	public bool StepUntil(string name, int maxFrames = 300)
	{
		int before = Calls(name).Count;
		for (int i = 0; i < maxFrames && Calls(name).Count == before; i++)
			HostScene.Step(1);
		return Calls(name).Count > before;
	}

	// The arguments of the last callback with that name.
	public string[] Last(string name)
	{
		List<UnityToAndroid.Call> calls = Calls(name);
		Assert.NotEmpty(calls);
		return calls[calls.Count - 1].Args;
	}

	// Opens a new project (SetWorkFolder without a folder) and waits for the editor's state.
	public void OpenNew(string isvr = "0")
	{
		Send("SetWorkFolder", new { folder = "", draft = "0", isvr = isvr });
		Assert.True(StepUntil("OnState"));
	}

	public void AssertNoErrors()
	{
		Assert.True(Errors.Count == 0, "errors logged:\n" + string.Join("\n", Errors));
	}

	// The code logs its own notes through Debug.LogError; a thrown exception is what counts.
	public void AssertNoExceptions()
	{
		List<string> thrown = Errors.FindAll(e => e.Contains("Exception: "));
		Assert.True(thrown.Count == 0, string.Join("\n", thrown));
	}

	public void Dispose()
	{
		Debug.Logged -= OnLogged;
		Player.Reset();
		UnityToAndroid.Reset();
		// Character.changeFace reads the face file on a worker thread (makeFaceMd5), which a missing
		// file kills: let such threads finish before the folder goes.
		System.Threading.Thread.Sleep(100);
		try { Directory.Delete(Folder, true); } catch (IOException) { }
	}

	// The build may put the binaries anywhere (--artifacts-path): found from this file's place.
	static string RepoRoot([CallerFilePath] string file = "")
	{
		return Path.GetDirectoryName(Path.GetDirectoryName(file));
	}

	public static void Copy(string from, string to)
	{
		foreach (string d in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
			Directory.CreateDirectory(Path.Combine(to, Path.GetRelativePath(from, d)));
		foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
			File.Copy(f, Path.Combine(to, Path.GetRelativePath(from, f)), true);
	}
}
