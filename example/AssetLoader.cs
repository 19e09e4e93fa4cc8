using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photon.Deterministic;
using Quantum;

namespace Quantum.Example
{
    /// <summary>
    /// Reads the game data (assets/game.json, assets/session.json) as the game client would: every
    /// asset goes into the DB, in file order, by the short class name in its "$type".
    /// </summary>
    public static class AssetLoader
    {
        public static readonly string DefaultDir = Path.Combine(AppContext.BaseDirectory, "assets");

        static readonly JsonSerializer Json = JsonSerializer.Create(new JsonSerializerSettings
        {
            FloatParseHandling = FloatParseHandling.Decimal,
            Converters = { new FPConverter(), new AssetByGuidConverter() }
        });

        public static void LoadDB(string dir)
        {
            DB.Clear();
            var types = typeof(Frame).Assembly.GetTypes().Concat(typeof(DB).Assembly.GetTypes())
                .Where(t => typeof(AssetObject).IsAssignableFrom(t) && !t.IsAbstract).ToDictionary(t => t.Name);
            foreach (JObject item in JArray.Parse(File.ReadAllText(Path.Combine(dir, "game.json"))))
            {
                var asset = (AssetObject)Activator.CreateInstance(types[(string)item["$type"]]);
                item.Remove("$type");
                // Populate fills the asset itself; converters apply to its members only. An asset
                // named by guid string must come earlier in the file.
                using (var reader = item.CreateReader())
                    Json.Populate(reader, asset);
                DB.Add(asset);
            }
        }

        public static (RuntimeConfig config, RuntimePlayer[] players) LoadSession(string dir)
        {
            var session = JObject.Parse(File.ReadAllText(Path.Combine(dir, "session.json")));
            return (session["RuntimeConfig"].ToObject<RuntimeConfig>(Json), session["Players"].ToObject<RuntimePlayer[]>(Json));
        }

        public static FP ToFP(decimal value) => FP.FromRaw((long)Math.Round(value * FP._1.RawValue));

        class FPConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => t == typeof(FP);
            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer s) => ToFP(Convert.ToDecimal(reader.Value));
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer s) => throw new NotSupportedException();
        }

        /// <summary>
        /// An asset-typed member of a plain class (e.g. Spawner.CharacterSpec) is written as the
        /// asset's guid.
        /// </summary>
        class AssetByGuidConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(AssetObject).IsAssignableFrom(t);
            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer s) => DB.FindAsset<AssetObject>((string)reader.Value);
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer s) => throw new NotSupportedException();
        }
    }
}
