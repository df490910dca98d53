/*
 * Holds a language value and its string-to-string entries as a protobuf-net contract whose
 * instances serialize by reference by default.
 */
using System.Collections.Generic;

namespace OblaVan.Data
{
    [ProtoBuf.ProtoContract(AsReferenceDefault=true)]
    public class Translation
    {
        public Translation() { }

        [ProtoBuf.ProtoMember(1)]
        public string Language { get; set; }

        /// <summary>
        /// Field number 5 and group encoding define the wire format, so changing either breaks
        /// reading previously serialized data.
        /// </summary>
        [ProtoBuf.ProtoMember(5, DataFormat = ProtoBuf.DataFormat.Group)]
        public Dictionary<string, string> Data { get; set; }
    }
}
