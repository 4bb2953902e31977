/*
 * Wraps LitJson for whole-object conversion and adds two light helpers: one pulls a single
 * property's value out of raw JSON by scanning tokens, and one builds a flat JSON object from
 * alternating keys and values.
 */
using System;
using System.Collections.Generic;

using Object = UnityEngine.Object;

public static class JsonHelper {
    public static string ToJson(object obj) {
        return LitJson.JsonMapper.ToJson(obj);
    }

    public static T ToObject<T>(string json) {
        return LitJson.JsonMapper.ToObject<T>(json);
    }

    /// <summary>
    /// Returns the first property with this name at any nesting depth, as text. If its value is an
    /// array, null or another unlisted token, scanning continues past it. When nothing matches, the
    /// result is an empty string.
    /// </summary>
    public static string getVal(string json, string property) {
        LitJson.JsonReader reader = new LitJson.JsonReader(json);
        while (reader.Read()) {
            if (reader.Token.ToString() == "PropertyName" && reader.Value.ToString() == property) {
                reader.Read();

                if (reader.Token.ToString() == "Double" ||
                    reader.Token.ToString() == "Int" ||
                    reader.Token.ToString() == "Long" ||
                    reader.Token.ToString() == "String" ||
                    reader.Token.ToString() == "Boolean" || 
                    reader.Token.ToString() == "Object")
                {
                    return reader.Value.ToString();
                }
            }
        }

        return string.Empty;
    }

    public static string createSimple(string key, string val) {
        return "{\"" + key + "\":\"" + val + "\"}";
    }

    /// <summary>
    /// Even positions are keys and odd positions are values, and both go through the same type
    /// branches, so a string key gets quoted. Each item is followed by a colon or a comma, and the
    /// final separator is dropped. For example, { "numTurns", 9 } builds {"numTurns":9, and
    /// trimming the last comma leaves {"numTurns":9}.
    /// </summary>
    public static string createFromArray(object[] keyValuePairs) {
        string json = "{";
        int count = 0;
        foreach (var val in keyValuePairs) {
            // If the value is an array, pass it to LitJson to handle formatting
            if (val is Array) {
                json += LitJson.JsonMapper.ToJson(val);
            }
            else if (val is string) {
                json += "\"" + (val as string) + "\"";
            }
            else if (val is int) {
                json += (int)val;
            }
            else if (val is bool) {
                json += ((bool)val) ? "true" : "false";
            }
            else {
                // An object goes as its public fields, the data it carries: LitJson would also
                // write its properties, which the client computes (ServerGameInstance's
                // TimeSinceLastActivityAnalytics throws for a game not yet on the server).
                Dictionary<string, object> fields = new Dictionary<string, object>();
                foreach (System.Reflection.FieldInfo field in val.GetType().GetFields())
                    fields[field.Name] = field.GetValue(val);
                json += LitJson.JsonMapper.ToJson(fields);
            }
            json += (count % 2 == 0) ? ":" : ",";
            ++count;
        }

        json = json.Remove(json.Length - 1);
        json += "}";
        return json;
    }
}
