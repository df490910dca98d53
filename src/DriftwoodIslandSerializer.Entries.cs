/*
 * Reads and writes key/value pairs in protobuf format through a protobuf-net TypeModel, for use as
 * dictionary entries. Each pair shape has a Write that puts the key in field 1 and the value in
 * field 2. Each shape also has a Read that starts from an incoming pair, walks the field headers
 * and replaces only the parts that are present, skips unknown fields, and returns a new pair.
 * Object values and keys go through the BclHelpers net-object calls with UseConstructor and
 * AsReference, so a Write and its matching Read must use the same options for shared instances to
 * resolve. GetKeyImpl maps a Type to its integer key through the knownTypes dictionary.
 */
using ProtoBuf.Meta;
using DriftwoodIsland.Data;
using System.Collections.Generic;

public sealed partial class DriftwoodIslandSerializer : TypeModel
{
    /// <summary>
    /// Merges a serialized entry into result: fields 1 and 2 replace the key and value only when
    /// they decode to non-null, so a message without field 2 returns the value that came in.
    /// Starting from a default pair, that value is null. The loop stops when ReadFieldHeader
    /// returns 0, at the end of the current message or sub-item.
    /// </summary>
    private static KeyValuePair<string, LiveEvent> Read(KeyValuePair<string, LiveEvent> result, ProtoBuf.ProtoReader source)
    {
        string key = result.Key;
        LiveEvent value = result.Value;
        while (source.ReadFieldHeader() > 0)
        {
            switch (source.FieldNumber)
            {
                case 1:
                    string readKey = source.ReadString();
                    // The null guard keeps the key already in hand if the reader yields null for
                    // field 1.
                    if (readKey != null)
                    {
                        key = readKey;
                    }
                    break;
                case 2:
                    // The current value is passed in so the helper can read into it. Under
                    // AsReference, an instance already read earlier from this reader comes back as
                    // that same object instead of a new one.
                    LiveEvent readValue = (LiveEvent)ProtoBuf.BclHelpers.ReadNetObject(value, source, 73, typeof(LiveEvent), ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
                    if (readValue != null)
                    {
                        value = readValue;
                    }
                    break;
                default:
                    // Any field number other than 1 or 2 is consumed and thrown away, so extra
                    // fields in the data don't stop the read.
                    source.SkipField();
                    break;
            }
        }
        // KeyValuePair is immutable, so the merged parts are packed into a new pair instead of
        // changing result.
        return new KeyValuePair<string, LiveEvent>(key, value);
    }

    /// <summary>
    /// A null key or value is left out entirely, and Read then keeps whatever it started with for
    /// that part. An empty string is still written, as a zero-length field, and reads back as
    /// empty. Both fields are length-delimited, so key "a" becomes 0x0A 0x01 0x61, where 0x0A is
    /// (1&lt;&lt;3)|2.
    /// </summary>
    private static void Write(KeyValuePair<string, string> obj, ProtoBuf.ProtoWriter dest)
    {
        if (obj.Key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.Key, dest);
        }
        if (obj.Value != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.Value, dest);
        }
    }

    /// <summary>
    /// Mirrors the string/string Write. When a field appears more than once, the last non-null
    /// occurrence wins.
    /// </summary>
    private static KeyValuePair<string, string> Read(KeyValuePair<string, string> result, ProtoBuf.ProtoReader source)
    {
        string key = result.Key;
        string value = result.Value;
        while (source.ReadFieldHeader() > 0)
        {
            switch (source.FieldNumber)
            {
                case 1:
                    string readKey = source.ReadString();
                    if (readKey != null)
                    {
                        key = readKey;
                    }
                    break;
                case 2:
                    string readValue = source.ReadString();
                    if (readValue != null)
                    {
                        value = readValue;
                    }
                    break;
                default:
                    source.SkipField();
                    break;
            }
        }
        return new KeyValuePair<string, string>(key, value);
    }

    /// <summary>
    /// The int key is a value type, so it is always written, zero included. Key 5 encodes as 0x08
    /// 0x05, where 0x08 is (1&lt;&lt;3)|0 for a varint. A negative key takes ten bytes, because
    /// Int32 varints are sign-extended to 64 bits.
    /// </summary>
    private static void Write(KeyValuePair<int, Want> obj, ProtoBuf.ProtoWriter dest)
    {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
        ProtoBuf.ProtoWriter.WriteInt32(obj.Key, dest);
        if (obj.Value != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
            // Under AsReference, the first time this writer meets an instance it writes the
            // object's body. Later occurrences of the same instance carry only a reference, which
            // Read resolves only when it uses the same options.
            ProtoBuf.BclHelpers.WriteNetObject(obj.Value, dest, 53, ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
        }
    }

    /// <summary>
    /// A missing field 1 leaves the key from result, which is 0 for a default pair.
    /// </summary>
    private static KeyValuePair<int, Want> Read(KeyValuePair<int, Want> result, ProtoBuf.ProtoReader source)
    {
        int key = result.Key;
        Want value = result.Value;
        while (source.ReadFieldHeader() > 0)
        {
            switch (source.FieldNumber)
            {
                case 1:
                    // No null check is needed for an int. If field 1 repeats, the last value read
                    // wins.
                    key = source.ReadInt32();
                    break;
                case 2:
                    Want readValue = (Want)ProtoBuf.BclHelpers.ReadNetObject(value, source, 53, typeof(Want), ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
                    if (readValue != null)
                    {
                        value = readValue;
                    }
                    break;
                default:
                    source.SkipField();
                    break;
            }
        }
        return new KeyValuePair<int, Want>(key, value);
    }

    /// <summary>
    /// Each element becomes its own field-2 varint record, unpacked. [3, 7] is written as 0x10 0x03
    /// 0x10 0x07, where 0x10 is (2&lt;&lt;3)|0. An empty or null list writes no field 2, so a Read
    /// starting from a default pair returns a null list rather than an empty one.
    /// </summary>
    private static void Write(KeyValuePair<string, List<int>> obj, ProtoBuf.ProtoWriter dest)
    {
        if (obj.Key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.Key, dest);
        }
        if (obj.Value != null)
        {
            foreach (int item in obj.Value)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
                ProtoBuf.ProtoWriter.WriteInt32(item, dest);
            }
        }
    }

    /// <summary>
    /// Accepts field 2 in both unpacked and packed form, so data from either style of writer loads
    /// into the same list.
    /// </summary>
    private static KeyValuePair<string, List<int>> Read(KeyValuePair<string, List<int>> result, ProtoBuf.ProtoReader source)
    {
        string key = result.Key;
        List<int> value = result.Value;
        while (source.ReadFieldHeader() > 0)
        {
            switch (source.FieldNumber)
            {
                case 1:
                    string readKey = source.ReadString();
                    if (readKey != null)
                    {
                        key = readKey;
                    }
                    break;
                case 2:
                    // The list is created on the first field-2 record, or the list already in
                    // result is reused. Either way, elements are appended to what is there rather
                    // than replacing it.
                    List<int> list = value;
                    if (list == null)
                    {
                        list = (value = new List<int>());
                    }
                    // A non-length-delimited wire type means one element per header. The do/while
                    // takes the element just announced and then keeps reading while the next
                    // header has the same field number.
                    if (source.WireType != ProtoBuf.WireType.String)
                    {
                        // Holds field 2 so TryReadFieldHeader consumes only consecutive records of
                        // this field. When it hits a different header, control goes back to the
                        // outer loop.
                        int expectedField = source.FieldNumber;
                        do
                        {
                            list.Add(source.ReadInt32());
                        } while (source.TryReadFieldHeader(expectedField));
                    }
                    else
                    {
                        // A length-delimited field 2 is a packed block. [3, 7] packed is 0x12 0x02
                        // 0x03 0x07: StartSubItem limits reading to the 2 bytes, HasSubValue stays
                        // true while bytes remain, and EndSubItem must pair with StartSubItem to
                        // restore the reader to the outer message.
                        ProtoBuf.SubItemToken sub = ProtoBuf.ProtoReader.StartSubItem(source);
                        while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, source))
                        {
                            list.Add(source.ReadInt32());
                        }
                        ProtoBuf.ProtoReader.EndSubItem(sub, source);
                    }
                    List<int> enumerable = object.ReferenceEquals(list, value) ? null : value;
                    if (enumerable != null)
                    {
                        value = enumerable;
                    }
                    break;
                default:
                    source.SkipField();
                    break;
            }
        }
        return new KeyValuePair<string, List<int>>(key, value);
    }

    /// <summary>
    /// Same layout as the other object-valued writers. A null ShopItem is left out, and a non-null
    /// one goes out as a length-delimited net object with reference tracking.
    /// </summary>
    private static void Write(KeyValuePair<string, ShopItem> obj, ProtoBuf.ProtoWriter dest)
    {
        if (obj.Key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.Key, dest);
        }
        if (obj.Value != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
            ProtoBuf.BclHelpers.WriteNetObject(obj.Value, dest, 53, ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
        }
    }

    /// <summary>
    /// The value from result is handed to the helper so a present field 2 can read into it, while a
    /// missing field 2 keeps it as is.
    /// </summary>
    private static KeyValuePair<string, ShopItem> Read(KeyValuePair<string, ShopItem> result, ProtoBuf.ProtoReader source)
    {
        string key = result.Key;
        ShopItem value = result.Value;
        while (source.ReadFieldHeader() > 0)
        {
            switch (source.FieldNumber)
            {
                case 1:
                    string readKey = source.ReadString();
                    if (readKey != null)
                    {
                        key = readKey;
                    }
                    break;
                case 2:
                    ShopItem readValue = (ShopItem)ProtoBuf.BclHelpers.ReadNetObject(value, source, 53, typeof(ShopItem), ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
                    if (readValue != null)
                    {
                        value = readValue;
                    }
                    break;
                default:
                    source.SkipField();
                    break;
            }
        }
        return new KeyValuePair<string, ShopItem>(key, value);
    }

    /// <summary>
    /// The key is always written as a varint. Each string in the list becomes a separate field-2
    /// record, so a list of 3 strings yields 3 records after the key, and an empty or null list
    /// writes only the key.
    /// </summary>
    private static void Write(KeyValuePair<int, List<string>> obj, ProtoBuf.ProtoWriter dest)
    {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
        ProtoBuf.ProtoWriter.WriteInt32(obj.Key, dest);
        if (obj.Value != null)
        {
            foreach (string item in obj.Value)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
                ProtoBuf.ProtoWriter.WriteString(item, dest);
            }
        }
    }

    /// <summary>
    /// There is no packed branch here, because strings are length-delimited and protobuf only packs
    /// scalar numeric types. Every field-2 record is therefore one string.
    /// </summary>
    private static KeyValuePair<int, List<string>> Read(KeyValuePair<int, List<string>> result, ProtoBuf.ProtoReader source)
    {
        int key = result.Key;
        List<string> value = result.Value;
        while (source.ReadFieldHeader() > 0)
        {
            switch (source.FieldNumber)
            {
                case 1:
                    key = source.ReadInt32();
                    break;
                case 2:
                    List<string> list = value;
                    if (list == null)
                    {
                        list = (value = new List<string>());
                    }
                    // Consecutive field-2 records are gathered in one pass. Records of field 2
                    // split up by other fields still land in the same list, because later passes
                    // reuse it.
                    int expectedField = source.FieldNumber;
                    do
                    {
                        list.Add(source.ReadString());
                    } while (source.TryReadFieldHeader(expectedField));
                    List<string> enumerable = object.ReferenceEquals(list, value) ? null : value;
                    if (enumerable != null)
                    {
                        value = enumerable;
                    }
                    break;
                default:
                    source.SkipField();
                    break;
            }
        }
        return new KeyValuePair<int, List<string>>(key, value);
    }

    /// <summary>
    /// The Person key is left out when null. The DateTime value is a struct and is always written,
    /// even default(DateTime). Its header uses the length-delimited wire type because the helper
    /// writes the date as a nested message.
    /// </summary>
    private static void Write(KeyValuePair<Person, System.DateTime> obj, ProtoBuf.ProtoWriter dest)
    {
        Person key = obj.Key;
        if (key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.BclHelpers.WriteNetObject(key, dest, 53, ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
        }
        System.DateTime value = obj.Value;
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
        ProtoBuf.BclHelpers.WriteDateTime(value, dest);
    }

    /// <summary>
    /// Field 2 replaces the date without a null check. When field 2 is absent, the date from
    /// result, default(DateTime) for a default pair, is returned.
    /// </summary>
    private static KeyValuePair<Person, System.DateTime> Read(KeyValuePair<Person, System.DateTime> result, ProtoBuf.ProtoReader source)
    {
        Person key = result.Key;
        System.DateTime value = result.Value;
        while (source.ReadFieldHeader() > 0)
        {
            switch (source.FieldNumber)
            {
                case 1:
                    // The existing key instance is passed so the helper can read into it. Under
                    // AsReference, a Person already seen in this stream resolves to the same
                    // object.
                    Person readKey = (Person)ProtoBuf.BclHelpers.ReadNetObject(key, source, 53, typeof(Person), ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
                    if (readKey != null)
                    {
                        key = readKey;
                    }
                    break;
                case 2:
                    value = ProtoBuf.BclHelpers.ReadDateTime(source);
                    break;
                default:
                    source.SkipField();
                    break;
            }
        }
        return new KeyValuePair<Person, System.DateTime>(key, value);
    }

    /// <summary>
    /// A null key or a null MapSlot is left out, so Read keeps the part it started with.
    /// </summary>
    private static void Write(KeyValuePair<string, MapSlot> obj, ProtoBuf.ProtoWriter dest)
    {
        if (obj.Key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.Key, dest);
        }
        if (obj.Value != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
            ProtoBuf.BclHelpers.WriteNetObject(obj.Value, dest, 53, ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
        }
    }

    /// <summary>
    /// Same merge rules as the other object-valued readers: a non-null decoded MapSlot replaces the
    /// value, and anything else keeps it.
    /// </summary>
    private static KeyValuePair<string, MapSlot> Read(KeyValuePair<string, MapSlot> result, ProtoBuf.ProtoReader source)
    {
        string key = result.Key;
        MapSlot value = result.Value;
        while (source.ReadFieldHeader() > 0)
        {
            switch (source.FieldNumber)
            {
                case 1:
                    string readKey = source.ReadString();
                    if (readKey != null)
                    {
                        key = readKey;
                    }
                    break;
                case 2:
                    MapSlot readValue = (MapSlot)ProtoBuf.BclHelpers.ReadNetObject(value, source, 53, typeof(MapSlot), ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
                    if (readValue != null)
                    {
                        value = readValue;
                    }
                    break;
                default:
                    source.SkipField();
                    break;
            }
        }
        return new KeyValuePair<string, MapSlot>(key, value);
    }

    /// <summary>
    /// The int key is always written, zero included, followed by the Slot as a reference-tracked
    /// net object when it is not null.
    /// </summary>
    private static void Write(KeyValuePair<int, Slot> obj, ProtoBuf.ProtoWriter dest)
    {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
        ProtoBuf.ProtoWriter.WriteInt32(obj.Key, dest);
        if (obj.Value != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
            ProtoBuf.BclHelpers.WriteNetObject(obj.Value, dest, 53, ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
        }
    }

    /// <summary>
    /// The key is read without a null check, last occurrence winning. The Slot is read into the
    /// existing instance when one is present.
    /// </summary>
    private static KeyValuePair<int, Slot> Read(KeyValuePair<int, Slot> result, ProtoBuf.ProtoReader source)
    {
        int key = result.Key;
        Slot value = result.Value;
        while (source.ReadFieldHeader() > 0)
        {
            switch (source.FieldNumber)
            {
                case 1:
                    key = source.ReadInt32();
                    break;
                case 2:
                    Slot readValue = (Slot)ProtoBuf.BclHelpers.ReadNetObject(value, source, 53, typeof(Slot), ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
                    if (readValue != null)
                    {
                        value = readValue;
                    }
                    break;
                default:
                    source.SkipField();
                    break;
            }
        }
        return new KeyValuePair<int, Slot>(key, value);
    }

    /// <summary>
    /// A null key or a null CampSlot is left out. The value goes out as a length-delimited net
    /// object under the same options its Read uses.
    /// </summary>
    private static void Write(KeyValuePair<string, CampSlot> obj, ProtoBuf.ProtoWriter dest)
    {
        if (obj.Key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.Key, dest);
        }
        if (obj.Value != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
            ProtoBuf.BclHelpers.WriteNetObject(obj.Value, dest, 53, ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
        }
    }

    /// <summary>
    /// Missing fields leave the parts from result, and unknown fields are skipped.
    /// </summary>
    private static KeyValuePair<string, CampSlot> Read(KeyValuePair<string, CampSlot> result, ProtoBuf.ProtoReader source)
    {
        string key = result.Key;
        CampSlot value = result.Value;
        while (source.ReadFieldHeader() > 0)
        {
            switch (source.FieldNumber)
            {
                case 1:
                    string readKey = source.ReadString();
                    if (readKey != null)
                    {
                        key = readKey;
                    }
                    break;
                case 2:
                    CampSlot readValue = (CampSlot)ProtoBuf.BclHelpers.ReadNetObject(value, source, 53, typeof(CampSlot), ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
                    if (readValue != null)
                    {
                        value = readValue;
                    }
                    break;
                default:
                    source.SkipField();
                    break;
            }
        }
        return new KeyValuePair<string, CampSlot>(key, value);
    }

    /// <summary>
    /// Each CampSlot becomes its own field-2 record. The same instance appearing twice in the list
    /// is written in full once and as a reference the second time, under AsReference.
    /// </summary>
    private static void Write(KeyValuePair<string, List<CampSlot>> obj, ProtoBuf.ProtoWriter dest)
    {
        if (obj.Key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.Key, dest);
        }
        if (obj.Value != null)
        {
            foreach (CampSlot item in obj.Value)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
                ProtoBuf.BclHelpers.WriteNetObject(item, dest, 53, ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
            }
        }
    }

    /// <summary>
    /// Elements are appended to the list from result, or to a new list created on the first field-2
    /// record.
    /// </summary>
    private static KeyValuePair<string, List<CampSlot>> Read(KeyValuePair<string, List<CampSlot>> result, ProtoBuf.ProtoReader source)
    {
        string key = result.Key;
        List<CampSlot> value = result.Value;
        while (source.ReadFieldHeader() > 0)
        {
            switch (source.FieldNumber)
            {
                case 1:
                    string readKey = source.ReadString();
                    if (readKey != null)
                    {
                        key = readKey;
                    }
                    break;
                case 2:
                    List<CampSlot> list = value;
                    if (list == null)
                    {
                        list = (value = new List<CampSlot>());
                    }
                    int expectedField = source.FieldNumber;
                    do
                    {
                        // null is passed as the existing object, so each record builds a fresh
                        // CampSlot through its constructor, or resolves to an instance already
                        // read from this stream.
                        list.Add((CampSlot)ProtoBuf.BclHelpers.ReadNetObject(null, source, 53, typeof(CampSlot), ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference));
                    } while (source.TryReadFieldHeader(expectedField));
                    List<CampSlot> enumerable = object.ReferenceEquals(list, value) ? null : value;
                    if (enumerable != null)
                    {
                        value = enumerable;
                    }
                    break;
                default:
                    source.SkipField();
                    break;
            }
        }
        return new KeyValuePair<string, List<CampSlot>>(key, value);
    }

    /// <summary>
    /// Same shape as the CampSlot list writer: one reference-tracked net-object record per Slot,
    /// and nothing for field 2 when the list is null or empty.
    /// </summary>
    private static void Write(KeyValuePair<string, List<Slot>> obj, ProtoBuf.ProtoWriter dest)
    {
        if (obj.Key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.Key, dest);
        }
        if (obj.Value != null)
        {
            foreach (Slot item in obj.Value)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
                ProtoBuf.BclHelpers.WriteNetObject(item, dest, 53, ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
            }
        }
    }

    /// <summary>
    /// Reads repeated field-2 records into the existing or a newly created list, one Slot per
    /// record.
    /// </summary>
    private static KeyValuePair<string, List<Slot>> Read(KeyValuePair<string, List<Slot>> result, ProtoBuf.ProtoReader source)
    {
        string key = result.Key;
        List<Slot> value = result.Value;
        while (source.ReadFieldHeader() > 0)
        {
            switch (source.FieldNumber)
            {
                case 1:
                    string readKey = source.ReadString();
                    if (readKey != null)
                    {
                        key = readKey;
                    }
                    break;
                case 2:
                    List<Slot> list = value;
                    if (list == null)
                    {
                        list = (value = new List<Slot>());
                    }
                    int expectedField = source.FieldNumber;
                    do
                    {
                        // As with CampSlot, each record is read with no existing object, so
                        // elements are never merged into earlier ones.
                        list.Add((Slot)ProtoBuf.BclHelpers.ReadNetObject(null, source, 53, typeof(Slot), ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor | ProtoBuf.BclHelpers.NetObjectOptions.AsReference));
                    } while (source.TryReadFieldHeader(expectedField));
                    List<Slot> enumerable = object.ReferenceEquals(list, value) ? null : value;
                    if (enumerable != null)
                    {
                        value = enumerable;
                    }
                    break;
                default:
                    source.SkipField();
                    break;
            }
        }
        return new KeyValuePair<string, List<Slot>>(key, value);
    }

    /// <summary>
    /// The int value is always written, zero included. Key "a" with value 2 encodes as 0x0A 0x01
    /// 0x61 0x10 0x02.
    /// </summary>
    private static void Write(KeyValuePair<string, int> obj, ProtoBuf.ProtoWriter dest)
    {
        if (obj.Key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.Key, dest);
        }
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
        ProtoBuf.ProtoWriter.WriteInt32(obj.Value, dest);
    }

    /// <summary>
    /// A missing field 2 keeps the value from result, which is 0 for a default pair. If the field
    /// repeats, the last value wins.
    /// </summary>
    private static KeyValuePair<string, int> Read(KeyValuePair<string, int> result, ProtoBuf.ProtoReader source)
    {
        string key = result.Key;
        int value = result.Value;
        while (source.ReadFieldHeader() > 0)
        {
            switch (source.FieldNumber)
            {
                case 1:
                    string readKey = source.ReadString();
                    if (readKey != null)
                    {
                        key = readKey;
                    }
                    break;
                case 2:
                    value = source.ReadInt32();
                    break;
                default:
                    source.SkipField();
                    break;
            }
        }
        return new KeyValuePair<string, int>(key, value);
    }

    /// <summary>
    /// Looks up the exact Type in knownTypes and returns its integer key. Any type without its own
    /// entry, a subclass of a registered type included, gets -1, the result that marks a type as
    /// unknown to this model.
    /// </summary>
    protected override int GetKeyImpl(System.Type type)
    {
        int value;
        if (knownTypes.TryGetValue(type, out value))
        {
            return value;
        }
        return -1;
    }

}
