// Stand-in for Unity's serialized assets: prefab templates and assets built from the stand-in's JSON forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Assets
	{
		static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

		// A Resources file: an asset entry when it has a "type", else a prefab.
		internal static Object FromFile(string file, string name)
		{
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
				{
					JsonElement root = doc.RootElement;
					if (root.TryGetProperty("type", out _))
						return FromEntry(root, name);
					return BuildPrefab(root, name);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Resources: can't read " + file + ": " + e.Message);
				return null;
			}
		}

		// { "name", "type", ... }: a GameObject takes its "prefab"; other types take their members.
		internal static Object FromEntry(JsonElement e, string defaultName)
		{
			string name = Str(e, "name") ?? defaultName ?? "";
			string typeName = Str(e, "type") ?? "GameObject";
			Type t = ResolveType(typeName);
			if (t == null || !typeof(Object).IsAssignableFrom(t))
			{
				Debug.LogWarning("asset " + name + ": unknown type " + typeName);
				return null;
			}
			Object o;
			if (t == typeof(GameObject))
			{
				JsonElement prefab;
				o = e.TryGetProperty("prefab", out prefab) ? BuildPrefab(prefab, name) : new GameObject(name, false);
			}
			else
			{
				o = (Object)CreateObject(t, e, null);
			}
			o.name = name;
			return o;
		}

		// Missing art: a blank placeholder of the asked type.
		internal static Object Blank(Type type, string name)
		{
			Object o;
			if (type == typeof(Object) || type == typeof(GameObject))
				o = new GameObject(name, false);
			else if (type == typeof(Texture) || type == typeof(Texture2D))
				o = new Texture2D(2, 2);
			else if (type == typeof(RenderTexture))
				o = new RenderTexture(2, 2, 24);
			else if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
				o = (Object)Activator.CreateInstance(type, true);
			else
				return null;
			o.name = name;
			return o;
		}

		internal static GameObject BuildPrefab(JsonElement e, string defaultName)
		{
			List<KeyValuePair<Component, JsonElement>> members = new List<KeyValuePair<Component, JsonElement>>();
			GameObject root = BuildNode(e, null, defaultName, members);
			// Fields are set once the whole tree exists, so paths to other objects resolve.
			foreach (KeyValuePair<Component, JsonElement> m in members)
				SetMembers(m.Key, m.Value, root, null);
			return root;
		}

		static GameObject BuildNode(JsonElement e, Transform parent, string defaultName, List<KeyValuePair<Component, JsonElement>> members)
		{
			GameObject go = new GameObject(Str(e, "name") ?? defaultName ?? "GameObject", false);
			Transform t = go.transform;
			if (parent != null)
			{
				t.mParent = parent;
				parent.mChildren.Add(t);
			}
			JsonElement v;
			if (e.TryGetProperty("tag", out v))
				go.tag = v.GetString();
			if (e.TryGetProperty("layer", out v))
			{
				int layer = v.ValueKind == JsonValueKind.Number ? v.GetInt32() : LayerMask.NameToLayer(v.GetString());
				if (layer < 0)
					Debug.LogWarning("prefab " + go.name + ": unknown layer " + v.GetString());
				go.layer = Math.Max(0, layer);
			}
			if (e.TryGetProperty("active", out v))
				go.SetActive(v.GetBoolean());
			if (e.TryGetProperty("position", out v))
				t.localPosition = (Vector3)Convert(v, typeof(Vector3), null);
			if (e.TryGetProperty("euler", out v))
				t.localRotation = Quaternion.Euler((Vector3)Convert(v, typeof(Vector3), null));
			if (e.TryGetProperty("scale", out v))
				t.localScale = (Vector3)Convert(v, typeof(Vector3), null);
			if (e.TryGetProperty("components", out v))
			{
				foreach (JsonElement ce in v.EnumerateArray())
				{
					string typeName = Str(ce, "type");
					Type ct = typeName == null ? null : ResolveType(typeName);
					if (ct == null || !typeof(Component).IsAssignableFrom(ct))
					{
						Debug.LogWarning("prefab " + go.name + ": unknown component " + typeName);
						continue;
					}
					Component c = t;
					if (ct != typeof(Transform))
					{
						c = (Component)Activator.CreateInstance(ct, true);
						go.Attach(c);
					}
					members.Add(new KeyValuePair<Component, JsonElement>(c, ce));
				}
			}
			if (e.TryGetProperty("children", out v))
			{
				foreach (JsonElement child in v.EnumerateArray())
					BuildNode(child, t, null, members);
			}
			return go;
		}

		// A class name: UnityEngine first, then every loaded assembly.
		internal static Type ResolveType(string name)
		{
			Type found;
			if (sTypes.TryGetValue(name, out found))
				return found;
			found = typeof(Object).Assembly.GetType("UnityEngine." + name) ?? typeof(Object).Assembly.GetType(name);
			if (found == null)
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (a.IsDynamic)
						continue;
					found = a.GetType(name);
					if (found != null)
						break;
					Type[] types;
					try
					{
						types = a.GetTypes();
					}
					catch (ReflectionTypeLoadException ex)
					{
						types = ex.Types;
					}
					foreach (Type t in types)
					{
						if (t != null && t.Name == name && typeof(Object).IsAssignableFrom(t))
						{
							found = t;
							break;
						}
					}
					if (found != null)
						break;
				}
			}
			if (found != null)
				sTypes[name] = found;
			return found;
		}

		static string Str(JsonElement e, string key)
		{
			JsonElement v;
			return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
		}

		static int Int(JsonElement e, string key, int otherwise)
		{
			JsonElement v;
			return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : otherwise;
		}

		// An object for a JSON object: textures by size, materials by shader, others by their members.
		static object CreateObject(Type t, JsonElement e, GameObject root)
		{
			object o;
			HashSet<string> done = new HashSet<string> { "type" };
			if (t == typeof(Texture) || t == typeof(Texture2D))
			{
				o = new Texture2D(Int(e, "width", 2), Int(e, "height", 2));
				done.Add("width");
				done.Add("height");
			}
			else if (t == typeof(RenderTexture))
			{
				o = new RenderTexture(Int(e, "width", Screen.width), Int(e, "height", Screen.height), Int(e, "depth", 24));
				done.Add("width");
				done.Add("height");
				done.Add("depth");
			}
			else if (t == typeof(Material))
			{
				o = new Material(Shader.Find(Str(e, "shader") ?? "Standard"));
				done.Add("shader");
			}
			else if (t == typeof(GameObject))
			{
				return BuildPrefab(e, null);
			}
			else
			{
				o = Activator.CreateInstance(t, true);
			}
			SetMembers(o, e, root, done);
			return o;
		}

		static void SetMembers(object target, JsonElement e, GameObject root, HashSet<string> skip)
		{
			if (e.ValueKind != JsonValueKind.Object)
				return;
			foreach (JsonProperty p in e.EnumerateObject())
			{
				if (p.Name == "type" || skip != null && skip.Contains(p.Name))
					continue;
				Animation anim = target as Animation;
				if (anim != null && p.Name == "clips")
				{
					foreach (JsonElement ce in p.Value.EnumerateArray())
					{
						AnimationClip clip = (AnimationClip)CreateObject(typeof(AnimationClip), ce, root);
						anim.AddClip(clip, clip.name);
						if (anim.clip == null)
							anim.clip = clip;
					}
					continue;
				}
				Type memberType;
				Action<object> set = FindMember(target, p.Name, out memberType);
				if (set == null)
				{
					Debug.LogWarning(target.GetType().Name + " has no member " + p.Name + " (placeholder JSON)");
					continue;
				}
				set(Convert(p.Value, memberType, root));
			}
		}

		// A field or settable property of that name, public first.
		static Action<object> FindMember(object target, string name, out Type memberType)
		{
			foreach (BindingFlags access in new BindingFlags[] { BindingFlags.Public, BindingFlags.NonPublic })
			{
				for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
				{
					BindingFlags flags = BindingFlags.Instance | BindingFlags.DeclaredOnly | access;
					FieldInfo f = t.GetField(name, flags);
					if (f != null && !f.IsLiteral)
					{
						memberType = f.FieldType;
						return v => f.SetValue(target, v);
					}
					PropertyInfo pi = t.GetProperty(name, flags);
					if (pi != null && pi.GetSetMethod(true) != null && pi.GetIndexParameters().Length == 0)
					{
						memberType = pi.PropertyType;
						return v => pi.SetValue(target, v);
					}
				}
			}
			memberType = null;
			return null;
		}

		static float[] Floats(JsonElement v)
		{
			List<float> list = new List<float>();
			foreach (JsonElement x in v.EnumerateArray())
				list.Add(x.GetSingle());
			return list.ToArray();
		}

		static float At(float[] f, int i, float otherwise)
		{
			return i < f.Length ? f[i] : otherwise;
		}

		static object Convert(JsonElement v, Type t, GameObject root)
		{
			if (v.ValueKind == JsonValueKind.Null)
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string))
				return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool))
				return v.GetBoolean();
			if (t.IsEnum)
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t.IsPrimitive)
				return System.Convert.ChangeType(v.GetDouble(), t);
			if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Color) || t == typeof(Quaternion) || t == typeof(Rect))
			{
				float[] f = Floats(v);
				if (t == typeof(Vector2))
					return new Vector2(At(f, 0, 0), At(f, 1, 0));
				if (t == typeof(Vector3))
					return new Vector3(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0));
				if (t == typeof(Vector4))
					return new Vector4(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0), At(f, 3, 0));
				if (t == typeof(Color))
					return new Color(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0), At(f, 3, 1));
				if (t == typeof(Rect))
					return new Rect(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0), At(f, 3, 0));
				// A quaternion is read as three Euler angles and passed to Quaternion.Euler, not
				// as Unity's serialized x, y, z, w, so a fourth number in the array is ignored.
				return Quaternion.Euler(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0));
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (v.ValueKind == JsonValueKind.String)
					return Reference(v.GetString(), t, root);
				return CreateObject(t, v, root);
			}
			if (t.IsArray)
			{
				List<object> items = new List<object>();
				foreach (JsonElement x in v.EnumerateArray())
					items.Add(Convert(x, t.GetElementType(), root));
				Array a = Array.CreateInstance(t.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++)
					a.SetValue(items[i], i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (JsonElement x in v.EnumerateArray())
					list.Add(Convert(x, t.GetGenericArguments()[0], root));
				return list;
			}
			if (v.ValueKind == JsonValueKind.Object && t.IsClass)
			{
				object o = Activator.CreateInstance(t, true);
				SetMembers(o, v, root, null);
				return o;
			}
			return JsonSerializer.Deserialize(v.GetRawText(), t);
		}

		// A string for an object field: a path below the prefab root for scene parts, a shader name,
		// or a blank asset of that name.
		static Object Reference(string s, Type t, GameObject root)
		{
			if (t == typeof(Shader))
				return Shader.Find(s);
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				if (root == null)
					return null;
				Transform tr = s == "" || s == "." ? root.transform : root.transform.Find(s);
				if (tr == null)
				{
					Debug.LogWarning("prefab " + root.name + ": no child " + s);
					return null;
				}
				if (t == typeof(GameObject))
					return tr.gameObject;
				return tr.gameObject.GetComponent(t);
			}
			// An asset named by a string is never loaded here: each such field gets a fresh Blank
			// of that name. Two fields naming the same texture therefore hold two different
			// objects, while in Unity both would point to the one asset.
			return Blank(t, s);
		}
	}
}
