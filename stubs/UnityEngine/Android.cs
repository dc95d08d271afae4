// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJNI): a Java class name
// is the full name of a .NET class, and CallStatic calls its public static method of that name.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class AndroidJavaClass
	{
		readonly string mClassName;
		Type mType;

		public AndroidJavaClass(string className)
		{
			if (string.IsNullOrEmpty(className))
				throw new ArgumentException("AndroidJavaClass: no class name");
			// The name is not looked up here, so an unknown class fails only at the first
			// CallStatic. Unity's constructor throws AndroidJavaException at once.
			mClassName = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Invoke(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return (T)ConvertTo(Invoke(methodName, args), typeof(T));
		}

		// The class is looked up on first use, in every loaded assembly (nested Java classes use '$').
		Type ResolveType()
		{
			if (mType != null)
				return mType;
			string name = mClassName.Replace('$', '+');
			Type t = Type.GetType(name);
			if (t == null)
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					t = a.GetType(name);
					if (t != null)
						break;
				}
			}
			if (t == null)
				throw new InvalidOperationException("AndroidJavaClass: no loaded class " + mClassName + " (java.lang.ClassNotFoundException)");
			mType = t;
			return t;
		}

		object Invoke(string methodName, object[] args)
		{
			if (args == null)
				args = new object[0];
			Type t = ResolveType();
			List<MethodInfo> candidates = new List<MethodInfo>();
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
				if (m.Name == methodName && m.GetParameters().Length == args.Length)
					candidates.Add(m);
			// An overload that takes the arguments as they are goes before one that needs converting.
			candidates.Sort((a, b) => Exact(b, args).CompareTo(Exact(a, args)));
			foreach (MethodInfo m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				object[] converted = new object[args.Length];
				bool fits = true;
				for (int i = 0; i < args.Length && fits; i++)
				{
					try
					{
						converted[i] = ConvertTo(args[i], ps[i].ParameterType);
					}
					catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
					{
						fits = false;
					}
				}
				if (!fits)
					continue;
				try
				{
					return m.Invoke(null, converted);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					throw;
				}
			}
			// Unity throws AndroidJavaException for a missing method.
			throw new MissingMethodException("AndroidJavaClass " + mClassName + ": no public static method " + methodName
				+ " taking " + args.Length + " argument(s) of these types (java.lang.NoSuchMethodError)");
		}

		static bool Exact(MethodInfo m, object[] args)
		{
			ParameterInfo[] ps = m.GetParameters();
			for (int i = 0; i < args.Length; i++)
				if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i]))
					return false;
			return true;
		}

		static object ConvertTo(object value, Type type)
		{
			if (type == typeof(void))
				return null;
			if (value == null)
			{
				if (type.IsValueType)
					return Activator.CreateInstance(type);
				return null;
			}
			if (type.IsInstanceOfType(value))
				return value;
			if (type.IsArray && value is Array)
			{
				Array src = (Array)value;
				Type et = type.GetElementType();
				Array dst = Array.CreateInstance(et, src.Length);
				for (int i = 0; i < src.Length; i++)
					dst.SetValue(ConvertTo(src.GetValue(i), et), i);
				return dst;
			}
			if (type == typeof(string))
				return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
				return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
			throw new InvalidCastException("can't pass " + value.GetType().Name + " as " + type.Name);
		}
	}

	public static class AndroidJNI
	{
		// Managed threads need no attaching: success.
		public static int AttachCurrentThread()
		{
			// Always 0, with nothing attached. Unity's call attaches the thread to the Java VM.
			return 0;
		}
	}
}
