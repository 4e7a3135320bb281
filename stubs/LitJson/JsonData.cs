// Stand-in for LitJSON: JsonData, a JSON value, on System.Text.Json.
namespace LitJson
{
	public class JsonData
	{
	}
}
