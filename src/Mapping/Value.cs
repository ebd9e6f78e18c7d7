using System;
using System.Globalization;
using System.Xml;

namespace Vallerio.DataSlave.Mapping
{
	/// <summary>
	/// A typed value, such as a map variable's. It is never null: a new value is an empty string.
	/// </summary>
	public class Value
	{
		// Private variables
		/// <summary>
		/// The system type of each ValueTypes member, in declaration order.
		/// </summary>
		private static readonly Type[] _types = {
			typeof(string), typeof(short), typeof(int), typeof(long),
			typeof(decimal), typeof(double), typeof(float), typeof(DateTime),
			typeof(DateTime), typeof(DateTime), typeof(bool), typeof(byte[]),
			typeof(string), typeof(string), typeof(DBNull), typeof(string) };
		private ValueTypes _type = ValueTypes.String;
		private object _value = string.Empty;

		// Public properties
		/// <summary>
		/// Changing the type converts the value, or resets it when it does not convert.
		/// </summary>
		public ValueTypes Type
		{
			get { return this._type; }
			set
			{
				object converted;
				try
				{
					converted = Parse(this.ToString(), value, CultureInfo.CurrentCulture);
				}
				catch
				{
					Type type = _types[(int)value];
					converted = type == typeof(string) ? string.Empty : type == typeof(byte[]) ? (object)new byte[0] : Activator.CreateInstance(type);
				}
				this._type = value;
				this._value = converted;
				this.OnChanged();
			}
		}

		// Events
		public event EventHandler Changed;

		protected void OnChanged()
		{
			if (this.Changed != null)
				this.Changed(this, EventArgs.Empty);
		}

		// Public methods
		public object ToObject()
		{
			return this._value;
		}

		public override string ToString()
		{
			return Format(CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Sets the value from text in the current culture; throws when the text does not fit the type.
		/// </summary>
		public void Update(string text)
		{
			this._value = Parse(text, this._type, CultureInfo.CurrentCulture);
			this.OnChanged();
		}

		// Private methods
		private string Format(IFormatProvider provider)
		{
			return this._value is byte[] ? Convert.ToBase64String((byte[])this._value) : Convert.ToString(this._value, provider);
		}

		/// <summary>
		/// The Null type's value is always DBNull; Binary text is Base64.
		/// </summary>
		private static object Parse(string text, ValueTypes type, IFormatProvider provider)
		{
			Type systemType = _types[(int)type];
			if (systemType == typeof(DBNull))
				return DBNull.Value;
			if (systemType == typeof(byte[]))
				return Convert.FromBase64String(text);
			return Convert.ChangeType(text, systemType, provider);
		}

		// Xml routines
		/// <summary>
		/// The value is written in the invariant culture, so a map opens the same anywhere.
		/// </summary>
		public void SaveToXmlNode(XmlNode node)
		{
			((XmlElement)node).SetAttribute("Type", this._type.ToString());
			node.InnerText = this.Format(CultureInfo.InvariantCulture);
		}

		public void LoadFromXmlNode(XmlNode node)
		{
			this._type = (ValueTypes)Enum.Parse(typeof(ValueTypes), ((XmlElement)node).GetAttribute("Type"));
			this._value = Parse(node.InnerText, this._type, CultureInfo.InvariantCulture);
		}
	}
}
