// Stand-in for the UnityScript runtime pieces (UnityScript.Lang.Array, UnityRuntimeServices) that compiled UnityScript calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityScript.Lang
{
	public class Array : IEnumerable
	{
		List<object> items = new List<object>();

		public Array() { }
		public Array(params object[] values)
		{
			if (values.Length == 1 && values[0] is IEnumerable && !(values[0] is string))
				foreach (object o in (IEnumerable)values[0]) items.Add(o);
			else
				items.AddRange(values);
		}

		public int length { get { return items.Count; } }
		public int Count { get { return items.Count; } }
		public object this[int index] { get { return items[index]; } set { items[index] = value; } }
		public void Add(object value) { items.Add(value); }
		public void Remove(object value) { items.RemoveAll(o => Equals(o, value)); }
		public void Clear() { items.Clear(); }
		public System.Array ToBuiltin(Type type)
		{
			System.Array a = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
			return a;
		}
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}

	public static class UnityRuntimeServices
	{
		public static object Invoke(object target, string name, object[] args, Type scriptBaseType)
		{
			if (target == null) throw new NullReferenceException();
			MethodInfo found = null;
			foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
			{
				if (m.Name != name) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length != args.Length) continue;
				bool fits = true;
				for (int i = 0; i < ps.Length; i++)
					if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) fits = false;
				if (fits) { found = m; break; }
				if (found == null) found = m;
			}
			if (found == null) throw new MissingMethodException(target.GetType().Name, name);
			ParameterInfo[] pars = found.GetParameters();
			object[] call = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
				call[i] = args[i] == null || pars[i].ParameterType.IsInstanceOfType(args[i]) ? args[i] : Convert.ChangeType(args[i], pars[i].ParameterType);
			try { return found.Invoke(found.IsStatic ? null : target, call); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
		}
	}
}
