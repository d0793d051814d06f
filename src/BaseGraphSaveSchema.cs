/*
 * Base for save records; Order -100 makes Json.NET write ID before the other properties.
 */
using Newtonsoft.Json;

public class BaseGraphSaveSchema
{
    [JsonProperty(Order = -100)] public string ID;
}
