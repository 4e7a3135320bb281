// Stand-in for LitJSON: JsonMapper, reading JSON text into JsonData (parsing handed to System.Text.Json).
using System.Text.Json;

namespace LitJson
{
	public static class JsonMapper
	{
		private static readonly JsonDocumentOptions s_options = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip
		};

		public static JsonData ToObject(string sJson)
		{
			using (JsonDocument doc = JsonDocument.Parse(sJson, s_options))
			{
				return JsonData.FromElement(doc.RootElement);
			}
		}

		/// The game reads JsonData only (ToObject<JsonData>).
		public static T ToObject<T>(string sJson)
		{
			return (T)(object)ToObject(sJson);
		}
	}
}
