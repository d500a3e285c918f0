using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// JSON text for the game's own objects. Json.Serialize writes a plain object as a JSON object of its
/// public fields, lists as arrays and dictionaries as objects; the text itself is written by MiniJSON.
/// </summary>
public class RenlavioJSON
{
	public static class Json
	{
		public static string Serialize(object _value) {
			return Facebook.MiniJSON.Json.Serialize(toJsonValue(_value));
		}
		
		private static object toJsonValue(object _value) {
			if(_value == null || _value is string || _value.GetType().IsPrimitive || _value is System.Enum) {
				return _value;
			}
			
			if(_value is IDictionary) {
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				foreach(DictionaryEntry entry in (IDictionary)_value) {
					dictionary[entry.Key.ToString()] = toJsonValue(entry.Value);
				}
				return dictionary;
			}
			
			if(_value is IEnumerable) {
				List<object> list = new List<object>();
				foreach(object item in (IEnumerable)_value) {
					list.Add(toJsonValue(item));
				}
				return list;
			}
			
			Dictionary<string, object> fields = new Dictionary<string, object>();
			foreach(FieldInfo field in _value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				fields[field.Name] = toJsonValue(field.GetValue(_value));
			}
			return fields;
		}
	}
}
