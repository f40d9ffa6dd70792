/*
 * Wraps one leaf value of the save tree and converts between it and C# types. The implicit
 * operators let bool, int, float and string be assigned straight into SaveObject slots. The
 * explicit ones read values back and convert across kinds where they can, so an int read as a
 * float still works.
 */
using System;
using System.Globalization;

namespace Framework
{
	// A node of a save document: a bool, int, float or string leaf here; SaveObject and SaveArray hold the tree.
	// The explicit conversions are lenient: a missing value (null) or one of another kind gives the type's default.
	public class SaveValue
	{
		readonly object _value;

		protected SaveValue()
		{
		}

		SaveValue(object value)
		{
			_value = value;
		}

		/// <summary>
		/// Read by SaveDocument.Write. It is null for a SaveObject or SaveArray, which use the
		/// protected constructor.
		/// </summary>
		internal object Value
		{
			get { return _value; }
		}

		public static implicit operator SaveValue(bool value) { return new SaveValue(value); }
		public static implicit operator SaveValue(int value) { return new SaveValue(value); }
		public static implicit operator SaveValue(float value) { return new SaveValue(value); }
		public static implicit operator SaveValue(string value) { return new SaveValue(value); }

		/// <summary>
		/// An int counts as true when it is non-zero, and a string when bool.TryParse reads true.
		/// Anything else, floats included, gives false.
		/// </summary>
		public static explicit operator bool(SaveValue value)
		{
			if ((object)value == null)
			{
				return false;
			}

			if (value._value is bool)
			{
				return (bool)value._value;
			}

			if (value._value is int)
			{
				return (int)value._value != 0;
			}

			bool parsed;
			return value._value is string && bool.TryParse((string)value._value, out parsed) && parsed;
		}

		/// <summary>
		/// A float is truncated toward zero: 2.9f gives 2 and -2.9f gives -2. A string is parsed
		/// with the invariant culture, and anything unparsable gives 0.
		/// </summary>
		public static explicit operator int(SaveValue value)
		{
			if ((object)value == null)
			{
				return 0;
			}

			if (value._value is int)
			{
				return (int)value._value;
			}

			if (value._value is float)
			{
				return (int)(float)value._value;
			}

			if (value._value is bool)
			{
				return (bool)value._value ? 1 : 0;
			}

			int parsed;
			return value._value is string && int.TryParse((string)value._value, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) ? parsed : 0;
		}

		public static explicit operator float(SaveValue value)
		{
			if ((object)value == null)
			{
				return 0f;
			}

			if (value._value is float)
			{
				return (float)value._value;
			}

			if (value._value is int)
			{
				return (int)value._value;
			}

			float parsed;
			return value._value is string && float.TryParse((string)value._value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : 0f;
		}

		/// <summary>
		/// A bool gives lowercase "true" or "false", which bool.TryParse reads back. Ints and
		/// floats are formatted with the invariant culture, so 1.5f gives "1.5".
		/// </summary>
		public static explicit operator string(SaveValue value)
		{
			if ((object)value == null || value._value == null)
			{
				return null;
			}

			if (value._value is string)
			{
				return (string)value._value;
			}

			if (value._value is bool)
			{
				return (bool)value._value ? "true" : "false";
			}

			return Convert.ToString(value._value, CultureInfo.InvariantCulture);
		}
	}
}
