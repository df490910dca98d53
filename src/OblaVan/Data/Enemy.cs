/*
 * A protobuf-serialized recipe for an enemy, holding a Telling string, a location and its people.
 * People starts as an empty list and is serialized by reference.
 */
using System.Collections.Generic;

using DriftwoodIsland.Data;

namespace OblaVan.Data
{
    [ProtoBuf.ProtoContract(AsReferenceDefault=true)]
    public class Enemy : Recipe
    {
        public Enemy()
        {
            People = new List<Person>();
        }
        [ProtoBuf.ProtoMember(9)]
        public string Telling { get; set; }
        [ProtoBuf.ProtoMember(10, DynamicType = true)]
        public Location Location { get; set; }
        [ProtoBuf.ProtoMember(11, AsReference = true, DataFormat = ProtoBuf.DataFormat.Group)]
        public List<Person> People { get; set; }
    }
}
