// Stand-in for the game's AWS server (DynamoDB tables abb_pvp_logs / abb_pvp_profile and the Lambdas ABBPlayLogGet,
// ABBProfileListGet): items saved as JSON under persistentDataPath/aws-local/<table>/<key>.json, answered from there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Amazon.DynamoDBv2.DataModel;
using UnityEngine;

namespace StandIns
{
	internal static class LocalServer
	{
		// Key attributes of the game's tables (its classes declare none; a [DynamoDBHashKey] property wins).
		static readonly Dictionary<string, string[]> TableKeys = new Dictionary<string, string[]> {
			{ "abb_pvp_profile", new[] { "user_id" } },
			{ "abb_pvp_logs", new[] { "mapid", "createdat" } },
		};

		static readonly JsonSerializerOptions Options = new JsonSerializerOptions { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };

		static string TableDir(string table) { return Path.Combine(Application.persistentDataPath, "aws-local", table); }

		internal static void Save(object item)
		{
			Type type = item.GetType();
			string table = type.GetCustomAttribute<DynamoDBTableAttribute>().TableName;
			string[] keys = type.GetProperties().Where(p => p.IsDefined(typeof(DynamoDBHashKeyAttribute))).Select(p => p.Name).ToArray();
			if (keys.Length == 0) keys = TableKeys[table];
			string name = string.Join("_", keys.Select(k => Convert.ToString(type.GetProperty(k).GetValue(item))));
			Directory.CreateDirectory(TableDir(table));
			File.WriteAllText(Path.Combine(TableDir(table), name + ".json"), JsonSerializer.Serialize(item, type, Options));
			Debug.Log("[AWS] saved " + table + "/" + name);
		}

		static List<JsonObject> Items(string table)
		{
			string dir = TableDir(table);
			if (!Directory.Exists(dir)) return new List<JsonObject>();
			return Directory.GetFiles(dir, "*.json").Select(f => JsonNode.Parse(File.ReadAllText(f)).AsObject()).ToList();
		}

		internal static string Invoke(string function, string payload)
		{
			JsonObject request = JsonNode.Parse(payload).AsObject();
			Debug.Log("[AWS] Lambda " + function + " " + payload.Trim());
			switch (function) {
			case "ABBPlayLogGet": return PlayLogGet(request);
			case "ABBProfileListGet": return ProfileListGet(request);
			}
			throw new InvalidOperationException("Function not found: " + function);
		}

		// One match log, in plain JSON: the newest saved on the map asked for, else the newest on any map.
		static string PlayLogGet(JsonObject request)
		{
			int mapid = request["mapid"] != null ? (int)request["mapid"] : 0;
			List<JsonObject> logs = Items("abb_pvp_logs").OrderByDescending(l => (long)l["createdat"]).ToList();
			JsonObject pick = logs.FirstOrDefault(l => (int)l["mapid"] == mapid) ?? logs.FirstOrDefault();
			var items = new JsonArray();
			if (pick != null) items.Add(pick);
			return new JsonObject { ["Items"] = items, ["Count"] = items.Count, ["ScannedCount"] = logs.Count }.ToJsonString();
		}

		// Up to `limit` profiles of the game, last login first, in DynamoDB's attribute-value form ({"name":{"S":"..."}}).
		static string ProfileListGet(JsonObject request)
		{
			string game = (string)request["game"];
			int limit = request["limit"] != null ? (int)request["limit"] : 20;
			List<JsonObject> all = Items("abb_pvp_profile");
			var items = new JsonArray();
			foreach (JsonObject p in all.Where(p => (string)p["game"] == game).OrderByDescending(p => (string)p["loginat"], StringComparer.Ordinal).Take(limit)) {
				var item = new JsonObject();
				foreach (var field in p)
					if (field.Value != null && field.Value.GetValueKind() == JsonValueKind.String) item[field.Key] = new JsonObject { ["S"] = (string)field.Value };
				items.Add(item);
			}
			return new JsonObject { ["Items"] = items, ["Count"] = items.Count, ["ScannedCount"] = all.Count }.ToJsonString();
		}
	}
}
