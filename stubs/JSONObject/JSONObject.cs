// Stand-in for the JSONObject asset (Unity Asset Store), which no registry serves: only the members
// the game calls, with System.Text.Json doing the parsing.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
	public List<JSONObject> list = new List<JSONObject>();
	readonly JsonElement element;

	public JSONObject(string json) : this(JsonDocument.Parse(json).RootElement) { }

	JSONObject(JsonElement element)
	{
		this.element = element;
		if (element.ValueKind == JsonValueKind.Array)
			foreach (JsonElement item in element.EnumerateArray()) list.Add(new JSONObject(item));
	}

	public Dictionary<string, string> ToDictionary()
	{
		Dictionary<string, string> result = new Dictionary<string, string>();
		foreach (JsonProperty property in element.EnumerateObject())
			if (property.Value.ValueKind == JsonValueKind.String) result[property.Name] = property.Value.GetString();
		return result;
	}
}
