// Stand-in for MiniJSON's Json: JSON text to and from Dictionary<string, object>, List<object>,
// string, long, double and bool, handing on to System.Text.Json.
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>Null when the text is not JSON.</summary>
		public static object Deserialize(string json)
		{
			try
			{
				using JsonDocument document = JsonDocument.Parse(json);
				return Read(document.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Read(JsonElement e) => e.ValueKind switch
		{
			JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Read(p.Value)),
			JsonValueKind.Array => e.EnumerateArray().Select(Read).ToList(),
			JsonValueKind.String => e.GetString(),
			JsonValueKind.Number => e.TryGetInt64(out long l) ? l : e.GetDouble(),
			JsonValueKind.True => true,
			JsonValueKind.False => false,
			_ => null
		};

		public static string Serialize(object obj) => JsonSerializer.Serialize(obj);
	}
}
