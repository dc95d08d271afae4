/*
 * Subsystem base: FrameworkManager calls Init at load and Destroy at teardown.
 */
using UnityEngine;

public abstract class Framework
{
	public abstract void Init();
	public abstract void Destroy();
}
