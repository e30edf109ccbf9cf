// Replacement for MiniJSON, a third-party file that no registry serves: JsonDecode only, the parsing handed
// on to System.Text.Json.
using System.Collections;
using System.Text.Json;

public class MiniJSON {
	/// <summary>
	/// Object to Hashtable, array to ArrayList, number to double, true/false to bool, string, null;
	/// null when json is null or not JSON.
	/// </summary>
	public static object JsonDecode(string json) {
		if (json == null) {
			return null;
		}
		try {
			using (JsonDocument document = JsonDocument.Parse(json)) {
				return Convert(document.RootElement);
			}
		} catch (JsonException) {
			return null;
		}
	}

	static object Convert(JsonElement element) {
		switch (element.ValueKind) {
		case JsonValueKind.Object:
			Hashtable table = new Hashtable();
			foreach (JsonProperty property in element.EnumerateObject()) {
				table[property.Name] = Convert(property.Value);
			}
			return table;
		case JsonValueKind.Array:
			ArrayList list = new ArrayList();
			foreach (JsonElement item in element.EnumerateArray()) {
				list.Add(Convert(item));
			}
			return list;
		case JsonValueKind.Number:
			return element.GetDouble();
		case JsonValueKind.String:
			return element.GetString();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			return null;
		}
	}
}
