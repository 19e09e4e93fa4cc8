/*
 * Renders an object graph as indented text through reflection, one line per field, to compare
 * frame state. Primitives, enums, strings and the fixed-point types print their ToString value.
 * Other objects print their name, then any array elements, then all public and non-public instance
 * fields, indented two spaces per depth. ReflectType caches each type's field list in a static
 * dictionary.
 */
using Photon.Deterministic;
using Quantum.Core;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace Quantum
{
	/// <summary>
	///FrameDiffer is a useful tool to debug state differences when a checksum error is triggered
	/// </summary>
	public static class FrameDiffer
	{
		public static string Dump(string name, object value)
		{
			// The builder preallocates room for about a million characters.
			StringBuilder sb = new StringBuilder(1024 * 1024);
			// The set compares by reference, so two distinct but equal objects are both dumped.
			DumpValue(sb, name, value, 0, new HashSet<object>(ReferenceEqualityComparer.Instance));
			return sb.ToString();
		}

		static void DumpValue(StringBuilder sb, string name, object value, int depth, HashSet<object> path)
		{
			if (value == null)
			{
				sb.AppendLine(new string(' ', depth * 2) + name + ": null");
				return;
			}

			ReflectType rt = ReflectType.Create(value.GetType());

			// string
			if (rt == null)
			{
				sb.AppendLine(new string(' ', depth * 2) + name + ": " + value.ToString());
			}
			// an object already being dumped further up: a back-reference
			else if (!path.Add(value))
			{
				sb.AppendLine(new string(' ', depth * 2) + name + ": (cycle)");
			}
			else
			{
				sb.AppendLine(new string(' ', depth * 2) + name);
				// an array has no fields of its own: its elements are dumped
				if (value is Array array)
				{
					int i = 0;
					foreach (var element in array)
						DumpValue(sb, "[" + i++ + "]", element, depth + 1, path);
				}
				foreach (var fi in rt.Fields)
				{
					var childValue = fi.GetValue(value);
					DumpValue(sb, fi.Name, childValue, depth + 1, path);
				}
				// Leaving the set on return limits the cycle check to the current chain, so an
				// object shared by siblings is printed in full each time.
				path.Remove(value);
			}
		}

		class ReflectType
		{
			static Dictionary<Type, ReflectType> lookup = new Dictionary<Type, ReflectType>();
			/// <summary>
			/// These fixed-point structs are printed as single values instead of being expanded
			/// into their fields.
			/// </summary>
			static HashSet<Type> primitiveTypes = new HashSet<Type>() { typeof(FP), typeof(FPVector2), typeof(FPVector3), typeof(FPQuaternion) };
			public FieldInfo[] Fields;

			public static ReflectType Create(Type t)
			{
				// primitive type
				if (t.IsPrimitive)
				{ return null; }

				if (t.IsEnum)
				{ return null; }

				if (t == typeof(string))
				{ return null; }

				if (primitiveTypes.Contains(t))
				{ return null; }

				ReflectType ret;
				if (!lookup.TryGetValue(t, out ret))
				{
					ret = new ReflectType();
					ret.Fields = t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
					lookup.Add(t, ret);
				}

				return ret;
			}
		}
	}
}
