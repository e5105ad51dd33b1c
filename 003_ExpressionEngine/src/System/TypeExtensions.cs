/*
 * Extension methods that map objects and types to TypeCode through a fixed lookup table. Because
 * they are declared in the System namespace, they apply wherever System is imported.
 */
using System.Collections.Generic;

namespace System
{
	public static class TypeExtensions
	{
		private static readonly Dictionary<Type, TypeCode> TypeCodeMap = new Dictionary<Type, TypeCode>
		{
			{ typeof(Boolean), TypeCode.Boolean },
			{ typeof(Byte), TypeCode.Byte },
			{ typeof(SByte), TypeCode.SByte },
			{ typeof(Char), TypeCode.Char },
			{ typeof(DateTime), TypeCode.DateTime },
			{ typeof(Decimal), TypeCode.Decimal },
			{ typeof(Double), TypeCode.Double },
			{ typeof(Single), TypeCode.Single },
			{ typeof(Int16), TypeCode.Int16 },
			{ typeof(Int32), TypeCode.Int32 },
			{ typeof(Int64), TypeCode.Int64 },
			{ typeof(UInt16), TypeCode.UInt16 },
			{ typeof(UInt32), TypeCode.UInt32 },
			{ typeof(UInt64), TypeCode.UInt64 },
			{ typeof(String), TypeCode.String }
		};

		public static TypeCode GetTypeCode(this object obj)
		{
			// A null object yields Empty instead of throwing.
			if (obj == null)
			{
				return TypeCode.Empty;
			}
			return obj.GetType().ToTypeCode();
		}

		public static TypeCode ToTypeCode(this Type type)
		{
			if (type == null)
			{
				return TypeCode.Empty;
			}
			// Types missing from the table, including enums and nullable types, fall back to
			// Object. For example, typeof(int?) gives Object while typeof(int) gives Int32.
			if (!TypeCodeMap.TryGetValue(type, out var value))
			{
				return TypeCode.Object;
			}
			return value;
		}
	}
}
