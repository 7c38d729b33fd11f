using System.Text.Json;
using System.Text.Json.Serialization;

namespace Aldavel.Agent.Core;

[JsonSourceGenerationOptions(WriteIndented = true, PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
[JsonSerializable(typeof(AgentSettings))]
[JsonSerializable(typeof(AgentState))]
[JsonSerializable(typeof(NotificationsResponse))]
internal partial class AgentJsonContext : JsonSerializerContext
{
}
