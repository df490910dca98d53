/*
 * Serializes the game's data with a protobuf-net model whose subtype registrations let base-typed
 * fields come back as their concrete types. Saves go through a temporary file in Unity's
 * persistent data folder. Loaded data must pass a validity check. Encode and Decode turn bytes
 * into gzip-compressed Base64 text and back. Decoding, deserializing and saving catch failures and
 * store the latest message and stack.
 */
using System;
using System.IO;
using System.IO.Compression;
using ProtoBuf.Meta;
using UnityEngine;

namespace DriftwoodIsland.Data
{
    /// <summary>
    /// Writes and reads the game's save: a protobuf-net model of GameData with every sub-type
    /// registered, so that a Forage stored as a Location comes back as a Forage.
    /// </summary>
    public class SaveLoad
    {
        public const string SAVE_FILE = "savegame.bytes";

        /// <summary>
        /// Built once and shared by every instance, since the registrations never differ.
        /// </summary>
        private static readonly RuntimeTypeModel model = CreateModel ();

        public string errorMessage { get; set; }
        public string errorStack { get; set; }
        /// <summary>
        /// Counts successful saves by this instance; a failed save leaves it unchanged.
        /// </summary>
        public int Increment { get; private set; }

        public TypeModel Serializer {
            get {
                return model;
            }
        }

        public static string SavePath {
            get {
                return Path.Combine (Application.persistentDataPath, SAVE_FILE);
            }
        }

        private static RuntimeTypeModel CreateModel ()
        {
            var m = RuntimeTypeModel.Create ();
            // Each call registers one base's direct subtypes, so subtypes that are bases too get
            // their own call.
            AddSubTypes (m, typeof(Base), typeof(Location), typeof(Person), typeof(Recipe), typeof(Item), typeof(Map), typeof(Camp), typeof(Slot), typeof(Search), typeof(Discover));
            AddSubTypes (m, typeof(Location), typeof(Explore), typeof(Forage), typeof(Build), typeof(Consume), typeof(Labor), typeof(Rehab));
            AddSubTypes (m, typeof(Explore), typeof(FriendExplore), typeof(HuntExplore), typeof(PirateExplore));
            AddSubTypes (m, typeof(Person), typeof(Bird), typeof(Mech));
            AddSubTypes (m, typeof(Recipe), typeof(Want), typeof(Story), typeof(ShopItem));
            AddSubTypes (m, typeof(Item), typeof(Resource), typeof(Part), typeof(Food), typeof(Buff), typeof(Hat), typeof(Tool), typeof(Key));
            AddSubTypes (m, typeof(Slot), typeof(MapSlot), typeof(CampSlot));
            AddSubTypes (m, typeof(Modifier), typeof(DurationModifier), typeof(ItemModifier), typeof(ItemAmountModifier), typeof(EnergyModifier), typeof(HealthModifier), typeof(SkillModifier), typeof(CostModifier));
            AddSubTypes (m, typeof(Amount), typeof(Health), typeof(Energy), typeof(ItemAmount), typeof(Skill));
            return m;
        }

        private static void AddSubTypes (RuntimeTypeModel m, Type baseType, params Type[] subTypes)
        {
            for (int i = 0; i < subTypes.Length; i++) {
                // Tags count from 100 per base in argument order, so Explore is 100 and Forage 101
                // under Location; reordering or inserting types changes tags that existing saves
                // were written with.
                m [baseType].AddSubType (100 + i, subTypes [i]);
            }
        }

        /// <summary>
        /// Copies by serializing and deserializing, so only what the model serializes survives.
        /// </summary>
        public T DeepClone<T> (T value)
        {
            return (T)model.DeepClone (value);
        }

        public bool IsGameDataValid (GameData gd)
        {
            // An empty Objects list also fails, rejecting a parsed but empty save.
            return gd != null && gd.Objects != null && gd.Objects.Count > 0 && gd.Groups != null && gd.World != null;
        }

        public string Encode (byte[] data)
        {
            using (var output = new MemoryStream ()) {
                // The GZipStream must be disposed before ToArray, since disposal writes the
                // remaining compressed bytes and the gzip footer.
                using (var zip = new GZipStream (output, CompressionLevel.Optimal)) {
                    zip.Write (data, 0, data.Length);
                }
                return Convert.ToBase64String (output.ToArray ());
            }
        }

        public byte[] Decode (string data)
        {
            // Bad Base64 or a corrupt gzip stream is recorded by SetError and yields null.
            try {
                using (var input = new MemoryStream (Convert.FromBase64String (data)))
                using (var zip = new GZipStream (input, CompressionMode.Decompress))
                using (var output = new MemoryStream ()) {
                    zip.CopyTo (output);
                    return output.ToArray ();
                }
            } catch (Exception e) {
                SetError (e);
                return null;
            }
        }

        /// <summary>
        /// Reads a save; null when the bytes are not one.
        /// </summary>
        public GameData GameDataFromByteArray (byte[] data)
        {
            if (data == null || data.Length == 0) {
                return null;
            }
            try {
                using (var ms = new MemoryStream (data)) {
                    var gd = (GameData)model.Deserialize (ms, null, typeof(GameData));
                    // Data that parses but fails IsGameDataValid returns null without touching the
                    // error fields.
                    return IsGameDataValid (gd) ? gd : null;
                }
            } catch (Exception e) {
                SetError (e);
                return null;
            }
        }

        public void SaveGame (byte[] data, Action<bool> onComplete)
        {
            bool saved = false;
            try {
                // The move replaces the old save only after the write succeeds, so a failed write
                // leaves the previous save intact.
                string temp = SavePath + ".tmp";
                File.WriteAllBytes (temp, data);
                File.Move (temp, SavePath, true);
                Increment++;
                saved = true;
            } catch (Exception e) {
                SetError (e);
            }
            // Runs synchronously on both outcomes, with false when any step above threw.
            if (onComplete != null) {
                onComplete (saved);
            }
        }

        /// <summary>
        /// The local save, or null when there is none or it can't be read.
        /// </summary>
        public GameData LoadGame ()
        {
            return File.Exists (SavePath) ? GameDataFromByteArray (File.ReadAllBytes (SavePath)) : null;
        }

        private void SetError (Exception e)
        {
            // Only the latest failure is kept; a later success doesn't clear it.
            errorMessage = e.Message;
            errorStack = e.StackTrace;
        }
    }
}
