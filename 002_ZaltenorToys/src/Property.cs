/*
 * Represents one typed setting: a text value, a description, a ValueType tag and, for Enum and
 * Bool, the list of allowed values. Typed constructors turn ints, floats, bools and string arrays
 * into that text, and ValueToArray reverses the array encoding. It round-trips through binary
 * serialization, or as XML with Value, Description and ValueType attributes plus an optional
 * PossibleValues child. Constructors and both deserializers finish with Initialize.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Collections.Generic;

namespace Zaltenor.Toys
{
	[Serializable]
	public class Property: ISerializable, IXmlSerializable, ICloneable
	{ 
		#region Constructor & vars
		
		public Property()
		{
		}

		public Property(string value, ValueType type, string description)
		{
			_value = value;
			_type = type;
			_desc = description;

			Initialize();
		}

		public Property(string value): this(value, ValueType.String, string.Empty)
		{
		}

		public Property(string value, string description): this(value, ValueType.String, description)
		{
		}

		public Property(int value, string description): this(value.ToString(), ValueType.Int, description)
		{
		}

		/// <summary>
		/// Bool values are stored upper-cased as "TRUE" or "FALSE", matching the entries of
		/// boolvalues.
		/// </summary>
		public Property(bool value, string description)
			: this(value.ToString().ToUpper(), ValueType.Bool, description)
		{
		}

		static readonly string[] boolvalues = new string[] { "TRUE", "FALSE" };

		/// <summary>
		/// The text uses the current culture's number format, so 1.5 may be stored as "1,5".
		/// </summary>
		public Property(float value, string description): this(value.ToString(), ValueType.Float, description)
		{
		}

		/// <summary>
		/// The value is the entry at indexDefaultValue; for example, index 1 of {"A","B"} gives
		/// "B". An index outside enu throws before the list is stored.
		/// </summary>
		public Property(int indexDefaultValue, string[] enu, string description): this(enu[indexDefaultValue].ToString(), ValueType.Enum, description)
		{
			_enum = enu;
		}

		public Property(string[] array, string description) : this(ArrayToValueString(array), ValueType.Array, description)
		{
		}

		string _value;
		string _desc;

		/// <summary>
		/// Set to true by PropertyStorage.SetPropertyValue. Clone copies it, but both serialization
		/// paths leave it false.
		/// </summary>
		[NonSerialized] bool _dirty; // Not serialized - for internal use.
		
		ValueType _type;
		string[] _enum;

		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public string Description
		{
			get { return _desc; }
			set { _desc = value; }
		}

		public string[] PossibleValues
		{
			get { return _enum; }
		}

		public ValueType Type
		{
			get { return _type; }
		}
		#endregion

		#region Serialization
		protected Property(SerializationInfo info, StreamingContext context)
		{
			_value = (string)info.GetValue("Value", typeof(string));
			_desc = (string)info.GetValue("Description", typeof(string));
			_type = (ValueType)info.GetValue("ValueType", typeof(ValueType));
			_enum = (string[])info.GetValue("PossibleValues", typeof(string[]));

			Initialize();
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Value", _value);
			info.AddValue("Description", _desc);
			info.AddValue("ValueType", _type);
			info.AddValue("PossibleValues", _enum, typeof(string[]));
		}

		/// <summary>
		/// Bool properties get the shared TRUE/FALSE array as their allowed values; other types
		/// keep whatever list they had.
		/// </summary>
		private void Initialize()
		{
			if (ValueType.Bool == _type)
			{
				_enum = boolvalues;
			}
		}

		#endregion

		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader r)
		{
			using (XmlReader reader = r.ReadSubtree())
			{
				while (reader.ReadState != ReadState.EndOfFile)
				{
					if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Property")
					{
						_value = reader["Value"];
						_desc = reader["Description"];
						// Throws when the attribute is missing or names no ValueType member.
						_type = (ValueType)Enum.Parse(typeof(ValueType), reader["ValueType"]);

						if (reader.ReadToDescendant("PossibleValues"))
						{
							reader.Read(); // First value after PossibleValues tag

							List<string> list = new List<string>();
							// ReadElementString consumes each Value element and advances, so the
							// loop stops at the closing PossibleValues tag.
							while (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Value")
							{
								string value = reader.ReadElementString();
								list.Add(value);
							}

							_enum = list.ToArray();
						}
					}
					
					reader.Read();
				}
			}
			
			// We must close reader;
			r.Read();

			Initialize();
		}

		public void WriteXml(XmlWriter w)
		{
			w.WriteAttributeString("Value", _value);
			w.WriteAttributeString("Description", _desc);
			w.WriteAttributeString("ValueType", _type.ToString());
			// Only Enum writes its list. A Bool read back from XML regains its TRUE/FALSE list
			// through Initialize.
			if (Type == ValueType.Enum && _enum != null && _enum.Length > 0)
			{
				w.WriteStartElement("PossibleValues");

				foreach (string s in _enum)
				{
					w.WriteStartElement("Value");
					w.WriteString(s);
					w.WriteEndElement();
				}

				w.WriteEndElement();
			}
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			// The parameterless constructor skips Initialize, but the copied _enum already holds
			// any Bool list. The array is cloned, so editing the clone's list leaves this one
			// unchanged.
			Property clone = new Property();
			clone._value = _value;
			clone._desc = _desc;
			clone._dirty = _dirty;
			clone._type = _type;
			if (_enum != null)
			{
				clone._enum = (string[])_enum.Clone();
			}

			return clone;
		}

		#endregion

		#region Get/Set methods

		public bool Dirty
		{
			get { return _dirty; }
			set { _dirty = value; }
		}

		#endregion

		#region Value Check and Conversion methods

		public bool IsValueEquals(string valueToTest)
		{
			bool result = false;

			string a = Value;

			// Null and empty count as equal to each other. Otherwise the comparison ignores case
			// under the current culture, so "true" matches "TRUE".
			if (valueToTest == null && a == null)
				result = true;
			else if (string.IsNullOrEmpty(valueToTest) && string.IsNullOrEmpty(a))
				result = true;
			else if (string.Equals(a, valueToTest, StringComparison.CurrentCultureIgnoreCase))
				result = true;

			return result;
		}

		public string[] ValueToArray()
		{
			// Only Array-typed values are decoded. Any other non-empty value becomes a one-element
			// array, and null or empty gives an empty array.
			if (Type == ValueType.Array)
			{
				string value = Value;

				// The prefix is matched case-insensitively; without it the result is empty.
				// Example: "[array]:a>b&gt;c" splits into "a" and "b&gt;c", which becomes "b>c".
				if (value.StartsWith("[array]:", true, System.Globalization.CultureInfo.InvariantCulture))
				{
					value = value.Substring(8);
					string[] elements = value.Split(new char[] { '>' });
					for (int i = 0; i < elements.Length; i++)
					{
						// &gt; is restored before &amp;, so an element that was literally "&gt;"
						// (stored as "&amp;gt;") comes back as "&gt;" rather than ">".
						elements[i] = elements[i].Replace("&gt;", ">").Replace("&amp;", "&");
					}
					return elements;
				}
				else
					return new string[0];
			}
			else if (!string.IsNullOrEmpty(Value))
				return new string[] { Value };
			else
				return new string[0];
		}

		/// <summary>
		/// Escapes each element and joins the elements with '&gt;'. Example: {"a","b&gt;c"} gives
		/// "[array]:a&gt;b&amp;gt;c". An empty array gives just the prefix, which ValueToArray
		/// decodes as one empty element.
		/// </summary>
		public static string ArrayToValueString(string[] array)
		{
			string value = "[array]:";
			for (int i = 0; i < array.Length; i++)
			{
				// & is escaped first so the &gt; added next is not escaped again.
				value += array[i].Replace("&", "&amp;").Replace(">", "&gt;");
				if (i != array.Length - 1)
				{
					value += ">";
				}
			}
			return value;
		}
		#endregion

		/// <summary>
		/// A changed type takes the new value and list as defaults; the description is always replaced.
		/// An Enum takes the new list and keeps its value only if that list still contains it.
		/// </summary>
		public void Update(Property new_p)
		{
			if (_type != new_p._type)
			{
				// Oops, wrong type, so use new most possible defaults
				_type = new_p._type;
				Value = new_p.Value;
				_enum = new_p._enum;
			}

			// New description
			Description = new_p.Description;

			// But may be some arguments must be kept
			if (Type == ValueType.Enum)
			{
				// A null list counts as empty, so the value is then always replaced. Example:
				// value "B" with the new list {"A","C"} takes new_p's value, while value "A" would
				// be kept.
				_enum = new_p._enum;
				List<string> list = new List<string>(_enum ?? new string[0]);
				if (!list.Contains(Value))
				{
					Value = new_p.Value;
				}
			}
		}

		/// <summary>
		/// Tags how the text value is read; only Enum, Bool and Array get special handling in this
		/// class.
		/// </summary>
		public enum ValueType
		{
			String,
			Enum,
			Custom,
			Bool,
			Int,
			Float,
			SaveFile,
			OpenFile,
			Folder,
			Array
		}
	}
}
