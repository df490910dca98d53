/*
 * Maps the game's save data to and from protobuf wire format through protobuf-net's low-level
 * ProtoReader and ProtoWriter calls. Each enum is written as a varint under field 1, converted
 * member by member through a switch, and any other value throws. Each message Write checks that
 * the object is exactly the expected type, then writes its fields in ascending field order,
 * skipping nulls, zeros and enum zero members. The matching Read loops over field headers until
 * the message ends, creates the object on the first field if none was passed, and skips unknown
 * fields. Settings dictionaries are written as one group sub-item per entry and are merged into
 * any dictionary the object already holds.
 */
using DriftwoodIsland.Data;
using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;

#pragma warning disable CS1591, CS0612, CS3021, IDE1006

public sealed partial class DriftwoodIslandSerializer : global::ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Reads only the varint value, with no field header, and maps wire numbers 0 to 2 onto the
    /// three members by position. The obj argument is never read; it only selects this overload.
    /// </summary>
    private static global::DriftwoodIsland.Data.AssignmentState Read(global::DriftwoodIsland.Data.AssignmentState obj, ProtoReader source)
    {
        global::DriftwoodIsland.Data.AssignmentState result = default;
        int wireValue = source.ReadInt32();
        switch (wireValue)
        {
            case 0: result = global::DriftwoodIsland.Data.AssignmentState.START; break;
            case 1: result = global::DriftwoodIsland.Data.AssignmentState.RESUME; break;
            case 2: result = global::DriftwoodIsland.Data.AssignmentState.COMPLETE; break;
            // Any number outside 0 to 2, such as 3 from a newer save or a damaged stream, throws
            // instead of yielding an undefined enum value.
            default: source.ThrowEnumException(typeof(global::DriftwoodIsland.Data.AssignmentState), wireValue); break;
        }
        return result;
    }
    /// <summary>
    /// Writes a field 1 varint header and then the member's wire number, so Tutorial becomes bytes
    /// 0x08 0x00 and Regular becomes 0x08 0x01.
    /// </summary>
    private static void Write(global::DriftwoodIsland.Data.AssignmentType obj, ProtoWriter dest)
    {
        ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Varint, dest);
        switch (obj)
        {
            case global::DriftwoodIsland.Data.AssignmentType.Tutorial: ProtoWriter.WriteInt32(0, dest); break;
            case global::DriftwoodIsland.Data.AssignmentType.Regular: ProtoWriter.WriteInt32(1, dest); break;
            // A value cast from an int that matches no named member throws, so such a value never
            // reaches the stream.
            default: ProtoWriter.ThrowEnumException(dest, obj); break;
        }
    }
    /// <summary>
    /// Reads the bare varint that the Write overload above puts after its header. Only 0 and 1 are
    /// accepted, and the obj argument is ignored.
    /// </summary>
    private static global::DriftwoodIsland.Data.AssignmentType Read(global::DriftwoodIsland.Data.AssignmentType obj, ProtoReader source)
    {
        global::DriftwoodIsland.Data.AssignmentType result = default;
        int wireValue = source.ReadInt32();
        switch (wireValue)
        {
            case 0: result = global::DriftwoodIsland.Data.AssignmentType.Tutorial; break;
            case 1: result = global::DriftwoodIsland.Data.AssignmentType.Regular; break;
            default: source.ThrowEnumException(typeof(global::DriftwoodIsland.Data.AssignmentType), wireValue); break;
        }
        return result;
    }
    /// <summary>
    /// Seven members map to 0 to 6 in declaration order. A member added to the enum must get a case
    /// both here and in every ShopItemType switch below, or writing it throws.
    /// </summary>
    private static void Write(global::DriftwoodIsland.Data.ShopItemType obj, ProtoWriter dest)
    {
        ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Varint, dest);
        switch (obj)
        {
            case global::DriftwoodIsland.Data.ShopItemType.InfiniteMoves: ProtoWriter.WriteInt32(0, dest); break;
            case global::DriftwoodIsland.Data.ShopItemType.Vines: ProtoWriter.WriteInt32(1, dest); break;
            case global::DriftwoodIsland.Data.ShopItemType.ETimer: ProtoWriter.WriteInt32(2, dest); break;
            case global::DriftwoodIsland.Data.ShopItemType.Surprise: ProtoWriter.WriteInt32(3, dest); break;
            case global::DriftwoodIsland.Data.ShopItemType.Ratchet: ProtoWriter.WriteInt32(4, dest); break;
            case global::DriftwoodIsland.Data.ShopItemType.Blossom: ProtoWriter.WriteInt32(5, dest); break;
            case global::DriftwoodIsland.Data.ShopItemType.ExplodeAll: ProtoWriter.WriteInt32(6, dest); break;
            default: ProtoWriter.ThrowEnumException(dest, obj); break;
        }
    }
    /// <summary>
    /// Reverse of the Write above. Any wire number outside 0 to 6 throws rather than producing an
    /// undefined ShopItemType.
    /// </summary>
    private static global::DriftwoodIsland.Data.ShopItemType Read(global::DriftwoodIsland.Data.ShopItemType obj, ProtoReader source)
    {
        global::DriftwoodIsland.Data.ShopItemType result = default;
        int wireValue = source.ReadInt32();
        switch (wireValue)
        {
            case 0: result = global::DriftwoodIsland.Data.ShopItemType.InfiniteMoves; break;
            case 1: result = global::DriftwoodIsland.Data.ShopItemType.Vines; break;
            case 2: result = global::DriftwoodIsland.Data.ShopItemType.ETimer; break;
            case 3: result = global::DriftwoodIsland.Data.ShopItemType.Surprise; break;
            case 4: result = global::DriftwoodIsland.Data.ShopItemType.Ratchet; break;
            case 5: result = global::DriftwoodIsland.Data.ShopItemType.Blossom; break;
            case 6: result = global::DriftwoodIsland.Data.ShopItemType.ExplodeAll; break;
            default: source.ThrowEnumException(typeof(global::DriftwoodIsland.Data.ShopItemType), wireValue); break;
        }
        return result;
    }
    /// <summary>
    /// Serializes a shop item as field 1, its type as a varint, and field 2, its dependency as a
    /// string. Both fields are optional on the wire.
    /// </summary>
    private static void Write(global::DriftwoodIsland.Data.ShopItem obj, ProtoWriter dest)
    {
        // Only a plain ShopItem is accepted. Any subclass throws, because its extra members would
        // have no field numbers here.
        if (obj.GetType() != typeof(global::DriftwoodIsland.Data.ShopItem)) ThrowUnexpectedSubtype(typeof(global::DriftwoodIsland.Data.ShopItem), obj.GetType());
        {
            global::DriftwoodIsland.Data.ShopItemType tmp = obj.Type;
            // InfiniteMoves is wire value 0 and is never written. When reading, field 1 is then
            // absent and Type keeps whatever value the created or supplied object already holds.
            // The InfiniteMoves case in the switch below can therefore never run.
            if(tmp != global::DriftwoodIsland.Data.ShopItemType.InfiniteMoves)
            {
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Varint, dest);
                switch (tmp)
                {
                    case global::DriftwoodIsland.Data.ShopItemType.InfiniteMoves: ProtoWriter.WriteInt32(0, dest); break;
                    case global::DriftwoodIsland.Data.ShopItemType.Vines: ProtoWriter.WriteInt32(1, dest); break;
                    case global::DriftwoodIsland.Data.ShopItemType.ETimer: ProtoWriter.WriteInt32(2, dest); break;
                    case global::DriftwoodIsland.Data.ShopItemType.Surprise: ProtoWriter.WriteInt32(3, dest); break;
                    case global::DriftwoodIsland.Data.ShopItemType.Ratchet: ProtoWriter.WriteInt32(4, dest); break;
                    case global::DriftwoodIsland.Data.ShopItemType.Blossom: ProtoWriter.WriteInt32(5, dest); break;
                    case global::DriftwoodIsland.Data.ShopItemType.ExplodeAll: ProtoWriter.WriteInt32(6, dest); break;
                    default: ProtoWriter.ThrowEnumException(dest, tmp); break;
                }
            }
        }
        {
            // A null Dependency writes nothing, but an empty string is still written as field 2
            // with length zero, so null and empty stay distinct.
            string tmp = obj.Dependency;
            if (tmp != null)
            {
                ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
                ProtoWriter.WriteString(tmp, dest);
            }
        }
    }
    /// <summary>
    /// Fields may arrive in any order and may repeat. A repeated field simply overwrites the
    /// earlier value, so the last occurrence wins.
    /// </summary>
    private static global::DriftwoodIsland.Data.ShopItem Read(global::DriftwoodIsland.Data.ShopItem obj, ProtoReader source)
    {
        int fieldNumber;
        // ReadFieldHeader returns 0 at the end of the message or sub-item, which ends the loop.
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    // The object is created only when the first field is seen and obj is still
                    // null. Every case repeats this check, because any field can come first.
                    if (obj == null)
                    {
                        obj = new global::DriftwoodIsland.Data.ShopItem();
                        // Registers the new instance with the reader as soon as it exists, before
                        // its fields are filled.
                        ProtoReader.NoteObject(obj, source);
                    }
                    global::DriftwoodIsland.Data.ShopItemType tmp = default;
                    // Same 0 to 6 mapping as the ShopItemType reader above. An unknown number
                    // throws here, which aborts the whole item.
                    int wireValue = source.ReadInt32();
                    switch (wireValue)
                    {
                        case 0: tmp = global::DriftwoodIsland.Data.ShopItemType.InfiniteMoves; break;
                        case 1: tmp = global::DriftwoodIsland.Data.ShopItemType.Vines; break;
                        case 2: tmp = global::DriftwoodIsland.Data.ShopItemType.ETimer; break;
                        case 3: tmp = global::DriftwoodIsland.Data.ShopItemType.Surprise; break;
                        case 4: tmp = global::DriftwoodIsland.Data.ShopItemType.Ratchet; break;
                        case 5: tmp = global::DriftwoodIsland.Data.ShopItemType.Blossom; break;
                        case 6: tmp = global::DriftwoodIsland.Data.ShopItemType.ExplodeAll; break;
                        default: source.ThrowEnumException(typeof(global::DriftwoodIsland.Data.ShopItemType), wireValue); break;
                    }
                    obj.Type = tmp;
                    break;
                case 2:
                    if (obj == null)
                    {
                        obj = new global::DriftwoodIsland.Data.ShopItem();
                        ProtoReader.NoteObject(obj, source);
                    }
                    string dependency = source.ReadString();
                    // Dependency is only assigned when the read produced a non-null string, so a
                    // preset value is never replaced by null.
                    if (dependency != null) obj.Dependency = dependency;
                    break;
                default:
                    if (obj == null)
                    {
                        obj = new global::DriftwoodIsland.Data.ShopItem();
                        ProtoReader.NoteObject(obj, source);
                    }
                    // Unknown field numbers are skipped rather than rejected, so data carrying
                    // extra fields still loads and those fields are dropped.
                    source.SkipField();
                    break;
            }
        }
        // An empty message with no fields at all still yields a new ShopItem, so this method never
        // returns null.
        if (obj == null)
        {
            obj = new global::DriftwoodIsland.Data.ShopItem();
            ProtoReader.NoteObject(obj, source);
        }
        return obj;
    }
    /// <summary>
    /// Seventeen members map to 0 to 16 in declaration order, for example Fuse to 11 and Comp_Magic
    /// to 16. The wire number depends on each member's place in this switch, not on its name.
    /// </summary>
    private static void Write(global::DriftwoodIsland.Data.BuildCategory obj, ProtoWriter dest)
    {
        ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Varint, dest);
        switch (obj)
        {
            case global::DriftwoodIsland.Data.BuildCategory.Vines: ProtoWriter.WriteInt32(0, dest); break;
            case global::DriftwoodIsland.Data.BuildCategory.Crates: ProtoWriter.WriteInt32(1, dest); break;
            case global::DriftwoodIsland.Data.BuildCategory.Blossom: ProtoWriter.WriteInt32(2, dest); break;
            case global::DriftwoodIsland.Data.BuildCategory.Ratchet: ProtoWriter.WriteInt32(3, dest); break;
            case global::DriftwoodIsland.Data.BuildCategory.RatchetRand: ProtoWriter.WriteInt32(4, dest); break;
            case global::DriftwoodIsland.Data.BuildCategory.Cuckoos: ProtoWriter.WriteInt32(5, dest); break;
            case global::DriftwoodIsland.Data.BuildCategory.Holly: ProtoWriter.WriteInt32(6, dest); break;
            case global::DriftwoodIsland.Data.BuildCategory.Dice: ProtoWriter.WriteInt32(7, dest); break;
            case global::DriftwoodIsland.Data.BuildCategory.Duck: ProtoWriter.WriteInt32(8, dest); break;
            case global::DriftwoodIsland.Data.BuildCategory.Trigger: ProtoWriter.WriteInt32(9, dest); break;
            case global::DriftwoodIsland.Data.BuildCategory.Transporter: ProtoWriter.WriteInt32(10, dest); break;
            case global::DriftwoodIsland.Data.BuildCategory.Fuse: ProtoWriter.WriteInt32(11, dest); break;
            case global::DriftwoodIsland.Data.BuildCategory.Surprise1: ProtoWriter.WriteInt32(12, dest); break;
            case global::DriftwoodIsland.Data.BuildCategory.Teleport: ProtoWriter.WriteInt32(13, dest); break;
            case global::DriftwoodIsland.Data.BuildCategory.SurpriseFuse: ProtoWriter.WriteInt32(14, dest); break;
            case global::DriftwoodIsland.Data.BuildCategory.BlossomRand: ProtoWriter.WriteInt32(15, dest); break;
            case global::DriftwoodIsland.Data.BuildCategory.Comp_Magic: ProtoWriter.WriteInt32(16, dest); break;
            default: ProtoWriter.ThrowEnumException(dest, obj); break;
        }
    }
    /// <summary>
    /// Mirrors the BuildCategory Write above. Numbers 0 to 16 are accepted and anything else
    /// throws.
    /// </summary>
    private static global::DriftwoodIsland.Data.BuildCategory Read(global::DriftwoodIsland.Data.BuildCategory obj, ProtoReader source)
    {
        global::DriftwoodIsland.Data.BuildCategory result = default;
        int wireValue = source.ReadInt32();
        switch (wireValue)
        {
            case 0: result = global::DriftwoodIsland.Data.BuildCategory.Vines; break;
            case 1: result = global::DriftwoodIsland.Data.BuildCategory.Crates; break;
            case 2: result = global::DriftwoodIsland.Data.BuildCategory.Blossom; break;
            case 3: result = global::DriftwoodIsland.Data.BuildCategory.Ratchet; break;
            case 4: result = global::DriftwoodIsland.Data.BuildCategory.RatchetRand; break;
            case 5: result = global::DriftwoodIsland.Data.BuildCategory.Cuckoos; break;
            case 6: result = global::DriftwoodIsland.Data.BuildCategory.Holly; break;
            case 7: result = global::DriftwoodIsland.Data.BuildCategory.Dice; break;
            case 8: result = global::DriftwoodIsland.Data.BuildCategory.Duck; break;
            case 9: result = global::DriftwoodIsland.Data.BuildCategory.Trigger; break;
            case 10: result = global::DriftwoodIsland.Data.BuildCategory.Transporter; break;
            case 11: result = global::DriftwoodIsland.Data.BuildCategory.Fuse; break;
            case 12: result = global::DriftwoodIsland.Data.BuildCategory.Surprise1; break;
            case 13: result = global::DriftwoodIsland.Data.BuildCategory.Teleport; break;
            case 14: result = global::DriftwoodIsland.Data.BuildCategory.SurpriseFuse; break;
            case 15: result = global::DriftwoodIsland.Data.BuildCategory.BlossomRand; break;
            case 16: result = global::DriftwoodIsland.Data.BuildCategory.Comp_Magic; break;
            default: source.ThrowEnumException(typeof(global::DriftwoodIsland.Data.BuildCategory), wireValue); break;
        }
        return result;
    }
    /// <summary>
    /// EnergyModifier has no serialized members. Writing it only checks the exact type, so an
    /// instance always encodes as zero bytes.
    /// </summary>
    private static void Write(global::DriftwoodIsland.Data.EnergyModifier obj, ProtoWriter dest)
    {
        if (obj.GetType() != typeof(global::DriftwoodIsland.Data.EnergyModifier)) ThrowUnexpectedSubtype(typeof(global::DriftwoodIsland.Data.EnergyModifier), obj.GetType());

    }
    /// <summary>
    /// Every field found is skipped, so any content decodes to a new or passed-in EnergyModifier
    /// without changing it.
    /// </summary>
    private static global::DriftwoodIsland.Data.EnergyModifier Read(global::DriftwoodIsland.Data.EnergyModifier obj, ProtoReader source)
    {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                default:
                    if (obj == null)
                    {
                        obj = new global::DriftwoodIsland.Data.EnergyModifier();
                        ProtoReader.NoteObject(obj, source);
                    }
                    source.SkipField();
                    break;
            }
        }
        if (obj == null)
        {
            obj = new global::DriftwoodIsland.Data.EnergyModifier();
            ProtoReader.NoteObject(obj, source);
        }
        return obj;
    }
    /// <summary>
    /// Writes Strings under field 1 and Ints under field 2, one group sub-item per dictionary
    /// entry, in the dictionary's enumeration order. A null or empty dictionary writes nothing, so
    /// the two cannot be told apart after reading.
    /// </summary>
    private static void Write(global::DriftwoodIsland.Data.Settings obj, ProtoWriter dest)
    {
        if (obj.GetType() != typeof(global::DriftwoodIsland.Data.Settings)) ThrowUnexpectedSubtype(typeof(global::DriftwoodIsland.Data.Settings), obj.GetType());
        {
            System.Collections.Generic.Dictionary<string,string> tmp = obj.Strings;
            if (tmp != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string,string> tmpItem in ((System.Collections.Generic.Dictionary<string,string>)tmp))
                {
                    // Each entry gets its own field header. The StartSubItem and EndSubItem pair
                    // brackets the key and value that Write(tmpItem) puts inside the group.
                    ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.StartGroup, dest);
                    SubItemToken tok = ProtoWriter.StartSubItem(null, dest);
                    Write(tmpItem, dest);
                    ProtoWriter.EndSubItem(tok, dest);
                }
            }
        }
        {
            // Same entry-per-group layout as Strings, but the values are ints and the field number
            // is 2.
            System.Collections.Generic.Dictionary<string,int> tmp = obj.Ints;
            if (tmp != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string,int> tmpItem in ((System.Collections.Generic.Dictionary<string,int>)tmp))
                {
                    ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.StartGroup, dest);
                    SubItemToken tok = ProtoWriter.StartSubItem(null, dest);
                    Write(tmpItem, dest);
                    ProtoWriter.EndSubItem(tok, dest);
                }
            }
        }
    }
    /// <summary>
    /// Reads consecutive entries of one dictionary field in a single pass. If the same field
    /// appears again later in the message, its entries are added to the same dictionary.
    /// </summary>
    private static global::DriftwoodIsland.Data.Settings Read(global::DriftwoodIsland.Data.Settings obj, ProtoReader source)
    {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    if (obj == null)
                    {
                        obj = new global::DriftwoodIsland.Data.Settings();
                        ProtoReader.NoteObject(obj, source);
                    }
                    System.Collections.Generic.Dictionary<string,string> tmp;
                    System.Collections.Generic.Dictionary<string,string> tmpValue;
                    // tmpValue remembers the dictionary the object already had. Entries are added
                    // to that existing instance instead of replacing it.
                    tmpValue = tmp = obj.Strings;
                    // A new dictionary is created only when the property was null. That is the
                    // only case where the property is reassigned below.
                    if (tmp == null) tmp = new System.Collections.Generic.Dictionary<string,string>();
                    // Remembers field 1 so that the do-while keeps consuming entries only while
                    // the next header carries the same number.
                    int arrFieldNumber = source.FieldNumber;
                    do
                    {
                        System.Collections.Generic.KeyValuePair<string,string> tmpItem = default(System.Collections.Generic.KeyValuePair<string,string>), tmpItemValue;
                        tmpItemValue = tmpItem;
                        // Each entry is read inside its own sub-item token. EndSubItem checks that
                        // the entry was fully consumed before the next header is read.
                        SubItemToken tok = ProtoReader.StartSubItem(source);
                        tmpItemValue = Read(tmpItemValue, source);
                        ProtoReader.EndSubItem(tok, source);
                        ((System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string,string>>)tmp).Add(tmpItemValue);
                    }
                    while (source.TryReadFieldHeader(arrFieldNumber));
                    // If entries went into the existing dictionary, tmpValue becomes null and the
                    // property is left alone. Otherwise the new dictionary is assigned. Adding
                    // through ICollection on a Dictionary throws on a duplicate key, so a repeated
                    // key fails the read.
                    tmpValue = ReferenceEquals(tmpValue, tmp) ? null : tmp;
                    if (tmpValue != null) obj.Strings = tmpValue;
                    break;
                case 2:
                    if (obj == null)
                    {
                        obj = new global::DriftwoodIsland.Data.Settings();
                        ProtoReader.NoteObject(obj, source);
                    }
                    System.Collections.Generic.Dictionary<string,int> tmp2;
                    System.Collections.Generic.Dictionary<string,int> tmpValue2;
                    tmpValue2 = tmp2 = obj.Ints;
                    if (tmp2 == null) tmp2 = new System.Collections.Generic.Dictionary<string,int>();
                    // arrFieldNumber was declared in case 1, but all switch sections share one
                    // scope, so it is simply reassigned here before use.
                    arrFieldNumber = source.FieldNumber;
                    do
                    {
                        System.Collections.Generic.KeyValuePair<string,int> tmpItem2 = default(System.Collections.Generic.KeyValuePair<string,int>), tmpItemValue2;
                        tmpItemValue2 = tmpItem2;
                        SubItemToken tok = ProtoReader.StartSubItem(source);
                        tmpItemValue2 = Read(tmpItemValue2, source);
                        ProtoReader.EndSubItem(tok, source);
                        ((System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string,int>>)tmp2).Add(tmpItemValue2);
                    }
                    while (source.TryReadFieldHeader(arrFieldNumber));
                    // Same rule as for Strings: a dictionary that already existed is filled in
                    // place, and a new one is assigned to Ints.
                    tmpValue2 = ReferenceEquals(tmpValue2, tmp2) ? null : tmp2;
                    if (tmpValue2 != null) obj.Ints = tmpValue2;
                    break;
                default:
                    if (obj == null)
                    {
                        obj = new global::DriftwoodIsland.Data.Settings();
                        ProtoReader.NoteObject(obj, source);
                    }
                    source.SkipField();
                    break;
            }
        }
        if (obj == null)
        {
            obj = new global::DriftwoodIsland.Data.Settings();
            ProtoReader.NoteObject(obj, source);
        }
        return obj;
    }
    /// <summary>
    /// Unlike the other writers here, no exact-type check is made, so a subclass is written using
    /// only these three fields. Id is field 1, Counter field 2 and RewardClaimed field 3.
    /// </summary>
    private static void Write(global::DriftwoodIsland.Data.AchievementInfo obj, ProtoWriter dest)
    {
        {
            string tmp = obj.Id;
            if (tmp != null)
            {
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
                ProtoWriter.WriteString(tmp, dest);
            }
        }
        {
            float tmp = obj.Counter;
            // A Counter of 0 is omitted, and because -0.0F equals 0.0F a negative zero is omitted
            // too. Any other value, including NaN, takes 4 bytes as Fixed32 after a one-byte
            // header.
            if(tmp != 0.0F)
            {
                ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Fixed32, dest);
                ProtoWriter.WriteSingle(tmp, dest);
            }
        }
        {
            bool tmp = obj.RewardClaimed;
            // Only true is written, as header 0x18 followed by 0x01. false leaves the field out.
            if(tmp != false)
            {
                ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Varint, dest);
                ProtoWriter.WriteBoolean(tmp, dest);
            }
        }
    }
    /// <summary>
    /// An instance is created when the caller passes none, so an empty message still yields a new
    /// AchievementInfo. Any property not on the wire keeps its current value.
    /// </summary>
    private static global::DriftwoodIsland.Data.AchievementInfo Read(global::DriftwoodIsland.Data.AchievementInfo obj, ProtoReader source)
    {
        if (obj == null)
        {
            obj = new global::DriftwoodIsland.Data.AchievementInfo();
            ProtoReader.NoteObject(obj, source);
        }
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    string id = source.ReadString();
                    // A null string result leaves the existing Id in place.
                    if (id != null) obj.Id = id;
                    break;
                case 2:
                    // The last field 2 in the stream decides Counter, with no range check.
                    obj.Counter = source.ReadSingle();
                    break;
                case 3:
                    obj.RewardClaimed = source.ReadBoolean();
                    break;
                default:
                    source.SkipField();
                    break;
            }
        }
        return obj;
    }
    /// <summary>
    /// Writes Version and Revision as varints under fields 1 and 2, and Tag as a string under field
    /// 3. For example, Version 3 with Revision 0 and a null Tag writes only bytes 0x08 0x03.
    /// </summary>
    private static void Write(global::DriftwoodIsland.Data.CookBookVersion obj, ProtoWriter dest)
    {
        if (obj.GetType() != typeof(global::DriftwoodIsland.Data.CookBookVersion)) ThrowUnexpectedSubtype(typeof(global::DriftwoodIsland.Data.CookBookVersion), obj.GetType());
        {
            int tmp = obj.Version;
            // Zero is omitted. Negative values are still written, and as Int32 varints they take
            // ten bytes each under the protobuf encoding.
            if(tmp != 0)
            {
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Varint, dest);
                ProtoWriter.WriteInt32(tmp, dest);
            }
        }
        {
            int tmp = obj.Revision;
            if(tmp != 0)
            {
                ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Varint, dest);
                ProtoWriter.WriteInt32(tmp, dest);
            }
        }
        {
            string tmp = obj.Tag;
            if (tmp != null)
            {
                ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, dest);
                ProtoWriter.WriteString(tmp, dest);
            }
        }
    }
    /// <summary>
    /// Like ShopItem, this reader creates the object on the first field, skips unknown fields, and
    /// never returns null, even for an empty message.
    /// </summary>
    private static global::DriftwoodIsland.Data.CookBookVersion Read(global::DriftwoodIsland.Data.CookBookVersion obj, ProtoReader source)
    {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    if (obj == null)
                    {
                        obj = new global::DriftwoodIsland.Data.CookBookVersion();
                        ProtoReader.NoteObject(obj, source);
                    }
                    // tmp is declared here and reused by case 2, which shares the switch's scope.
                    int tmp = source.ReadInt32();
                    obj.Version = tmp;
                    break;
                case 2:
                    if (obj == null)
                    {
                        obj = new global::DriftwoodIsland.Data.CookBookVersion();
                        ProtoReader.NoteObject(obj, source);
                    }
                    tmp = source.ReadInt32();
                    obj.Revision = tmp;
                    break;
                case 3:
                    if (obj == null)
                    {
                        obj = new global::DriftwoodIsland.Data.CookBookVersion();
                        ProtoReader.NoteObject(obj, source);
                    }
                    string tag = source.ReadString();
                    // As with the other strings, a null result never overwrites an existing Tag.
                    if (tag != null) obj.Tag = tag;
                    break;
                default:
                    if (obj == null)
                    {
                        obj = new global::DriftwoodIsland.Data.CookBookVersion();
                        ProtoReader.NoteObject(obj, source);
                    }
                    source.SkipField();
                    break;
            }
        }
        if (obj == null)
        {
            obj = new global::DriftwoodIsland.Data.CookBookVersion();
            ProtoReader.NoteObject(obj, source);
        }
        return obj;
    }
    /// <summary>
    /// Writes scalar level values under fields 1 to 4, strings under 10 and 11, int arrays under 20
    /// to 22 and GroupId under 30. Zero ints and null strings are skipped.
    /// </summary>
    private static void Write(global::DriftwoodIsland.Data.GardenData obj, ProtoWriter dest)
    {
        if (obj.GetType() != typeof(global::DriftwoodIsland.Data.GardenData)) ThrowUnexpectedSubtype(typeof(global::DriftwoodIsland.Data.GardenData), obj.GetType());
        {
            // A LevelId of 0 writes nothing, the same as any other zero-valued int field in this
            // method.
            int tmp = obj.LevelId;
            if(tmp != 0)
            {
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Varint, dest);
                ProtoWriter.WriteInt32(tmp, dest);
            }
        }
        {
            int tmp = obj.Moves;
            if(tmp != 0)
            {
                ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Varint, dest);
                ProtoWriter.WriteInt32(tmp, dest);
            }
        }
        {
            int tmp = obj.CumulativePoints;
            if(tmp != 0)
            {
                ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Varint, dest);
                ProtoWriter.WriteInt32(tmp, dest);
            }
        }
        {
            int tmp = obj.CumulativeMoves;
            if(tmp != 0)
            {
                ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Varint, dest);
                ProtoWriter.WriteInt32(tmp, dest);
            }
        }
        {
            // BoardState and Data are written as plain length-prefixed strings and are not parsed
            // here. An empty string is still written.
            string tmp = obj.BoardState;
            if (tmp != null)
            {
                ProtoWriter.WriteFieldHeader(10, global::ProtoBuf.WireType.String, dest);
                ProtoWriter.WriteString(tmp, dest);
            }
        }
        {
            string tmp = obj.Data;
            if (tmp != null)
            {
                ProtoWriter.WriteFieldHeader(11, global::ProtoBuf.WireType.String, dest);
                ProtoWriter.WriteString(tmp, dest);
            }
        }
        {
            // Arrays are written unpacked, with a header before each element, and zero elements
            // are kept. For example, Goals {5, 0} writes 0xA0 0x01 0x05 0xA0 0x01 0x00. An empty
            // array writes nothing, just like null.
            int[] tmp = obj.Goals;
            if (tmp != null)
            {
                foreach (int tmpItem in tmp)
                {
                    ProtoWriter.WriteFieldHeader(20, global::ProtoBuf.WireType.Varint, dest);
                    ProtoWriter.WriteInt32(tmpItem, dest);
                }
            }
        }
        {
            // Same per-element layout as Goals, under field 21.
            int[] tmp = obj.CurrentPiece;
            if (tmp != null)
            {
                foreach (int tmpItem in tmp)
                {
                    ProtoWriter.WriteFieldHeader(21, global::ProtoBuf.WireType.Varint, dest);
                    ProtoWriter.WriteInt32(tmpItem, dest);
                }
            }
        }
        {
            // Same per-element layout again, under field 22. The three arrays are written in this
            // fixed order.
            int[] tmp = obj.StoragePiece;
            if (tmp != null)
            {
                foreach (int tmpItem in tmp)
                {
                    ProtoWriter.WriteFieldHeader(22, global::ProtoBuf.WireType.Varint, dest);
                    ProtoWriter.WriteInt32(tmpItem, dest);
                }
            }
        }
        {
            // Field 30 needs a two-byte header, 0xF2 0x01, because its key (30 << 3 | 2 = 242) is
            // above 127.
            string tmp = obj.GroupId;
            if (tmp != null)
            {
                ProtoWriter.WriteFieldHeader(30, global::ProtoBuf.WireType.String, dest);
                ProtoWriter.WriteString(tmp, dest);
            }
        }
    }
}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
