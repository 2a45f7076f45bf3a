/*
 * Wraps a Dictionary of named Property objects behind IDictionary, with its own rules. Writes
 * through the indexer or SetPropertyValue copy only the value text into an existing entry and mark
 * it dirty. Reading a missing name returns a placeholder instead of throwing. The store clones
 * deeply and round-trips via binary serialization or XML, where each entry is an Entry element
 * holding a Name and a Property written by one shared XmlSerializer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Schema;

namespace Zaltenor.Toys
{
	[Serializable]
	public class PropertyStorage: IDictionary<string, Property>, ISerializable, IXmlSerializable, ICloneable
	{
		Dictionary<string,Property> _dic = new Dictionary<string,Property>();
	
		public PropertyStorage()
		{
		}

		/// <summary>
		/// Later duplicates of a key are dropped, so the first occurrence wins.
		/// </summary>
		public PropertyStorage(KeyValuePair<string, Property>[] initProps)
		{
			foreach (KeyValuePair<string, Property> kvp in initProps)
			{
				try
				{
					_dic.Add(kvp.Key, kvp.Value);
				}
				catch
				{
					// Duplicate keys
				}
			}
		}

		public object Clone()
		{
			PropertyStorage ps = new PropertyStorage();
			foreach (KeyValuePair<string, Property> kvp in _dic)
			{
				// Each Property is cloned, so changes to the copy never reach this store's
				// properties.
				ps._dic.Add((string)kvp.Key.Clone(), (Property)kvp.Value.Clone());
			}
			
			return ps;
		}

		public virtual IEnumerator<KeyValuePair<string, Property>> GetEnumerator()
		{
			foreach (KeyValuePair<string, Property> kvp in _dic)
			{ 
				yield return kvp;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// An existing entry keeps its description, type and list and only takes the new text. A
		/// new name becomes a String property with an empty description and Dirty false.
		/// </summary>
		public virtual void SetPropertyValue(string name, string value)
		{
			if (_dic.ContainsKey(name))
			{
				Property p = _dic[name];
				p.Value = value;
				p.Dirty = true;
				return;
			}

			_dic.Add(name, new Property(value));
		}

		public virtual string GetPropertyValue(string property_name)
		{
			return this[property_name].Value;
		}

		public virtual string GetPropertyDescription(string property_name)
		{
			return this[property_name].Description;
		}

		/// <summary>
		/// Names absent here receive a clone. Existing names take only the incoming value text
		/// through the indexer setter and keep their own description and type.
		/// </summary>
		public void Add(PropertyStorage ps)
		{
			foreach(KeyValuePair<string, Property> kvp in ps)
			{
				if (!ContainsKey(kvp.Key))
				{
					Add(kvp.Key, (Property)kvp.Value.Clone());
				}
				else
				{
					// Overwrite
					this[kvp.Key] = kvp.Value;
				}
			}
		}

		public Property this[string prop]
		{
			get
			{
				try
				{
					return _dic[prop];
				}
				catch(KeyNotFoundException)
				{
					// The placeholder is not stored: its value is empty and its description names
					// the key, so GetPropertyValue returns "" rather than throwing.
					return new Property("", prop + " is not valid for this converter");
				}
			}
			set
			{
				// Only value.Value is used, and a new key is created as a String property.
				SetPropertyValue(prop, value.Value);
			}
		}
		#region IDictionary<string,Property> Members

		public ICollection<string> Keys
		{
			get { return _dic.Keys; }
		}

		public ICollection<Property> Values
		{
			get { return _dic.Values; }
		}

		public void Add(string key, Property value)
		{
			_dic.Add(key, value);
		}

		public bool ContainsKey(string key)
		{
			return _dic.ContainsKey(key);
		}

		public bool Remove(string key)
		{
			return _dic.Remove(key);
		}

		public bool TryGetValue(string key, out Property value)
		{
			return _dic.TryGetValue(key, out value);
		}

		#endregion

		#region ICollection<KeyValuePair<string,Property>> Members

		public int Count
		{
			get { return _dic.Count; }
		}

		public bool IsReadOnly
		{
			get { return ((ICollection<KeyValuePair<string,Property>>)_dic).IsReadOnly; }
		}

		public void Add(KeyValuePair<string, Property> item)
		{
			this.Add(item.Key, item.Value);
		}

		public void Clear()
		{
			_dic.Clear();
		}

		/// <summary>
		/// Matches on the key alone; the Property in item is not compared.
		/// </summary>
		public bool Contains(KeyValuePair<string, Property> item)
		{
			return ContainsKey(item.Key);
		}

		public void CopyTo(KeyValuePair<string, Property>[] array, int arrayIndex)
		{
			((ICollection < KeyValuePair<string, Property>>) _dic).CopyTo(array, arrayIndex);
		}

		public bool Remove(KeyValuePair<string, Property> item)
		{
			return this.Remove(item.Key);
		}

		#endregion

		#region Serialization

		protected static XmlSerializer ValueSerializer
		{
			get
			{
				// Built on first use and then reused for every entry. The root name "Property"
				// matches what Property.ReadXml looks for.
				if (valueSer == null)
				{
					valueSer = new XmlSerializer(typeof(Property), new XmlRootAttribute("Property"));
				}
				return valueSer;
			}
		}
		static XmlSerializer valueSer;

		#endregion
		#region ISerializable Members

		protected PropertyStorage(SerializationInfo info, StreamingContext context)
		{
			// Reads the dictionary under the runtime type's name, the same key GetObjectData
			// writes.
			_dic = (Dictionary<string, Property>)info.GetValue(this.GetType().Name, typeof(Dictionary<string, Property>));
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(this.GetType().Name, _dic);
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
					XmlSerializer s = ValueSerializer;

					{
						while (reader.NodeType != XmlNodeType.EndElement)
						{
							// Moves into the first Entry; if there is none, the outer loop ends.
							if (!reader.ReadToDescendant("Entry"))
								break;

							// MoveToContent skips the whitespace an indenting writer puts between entries.
							while (XmlNodeType.Element == reader.MoveToContent())
							{
								// Steps past the Entry start tag to its Name element. The Property
								// element after the name is read by the serializer.
								reader.Read();
								reader.ReadStartElement("Name");
								string key = reader.ReadString();
								reader.ReadEndElement();

								Property value = (Property)s.Deserialize(reader);

								// An existing key takes only the read value text through the
								// indexer and keeps its own description and type.
								if (!this.ContainsKey(key))
								{
									this.Add(key, value);
								}
								else
								{
									this[key] = value;
								}

								reader.ReadEndElement();
							}
						}
					}
					reader.Read();
				}
			}
			r.Read();
		}

		public void WriteXml(XmlWriter w)
		{
			// Writes entries in dictionary enumeration order, using the Entry/Name/Property layout
			// that ReadXml expects.
			XmlSerializer s = ValueSerializer;
			foreach (KeyValuePair<string, Property> kvp in this)
			{
				w.WriteStartElement("Entry");

				w.WriteStartElement("Name");
				w.WriteString(kvp.Key);
				w.WriteEndElement();

				s.Serialize(w, kvp.Value);

				w.WriteEndElement();
			}
		}

		#endregion
	}
}
