/*
 * A protobuf-serialized energy modifier that counts as cooked once its Current is above zero,
 * shown as "Raw " or "Cooked ".
 */
using DriftwoodIsland.Data;

namespace OblaVan.Data
{
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class Cookable : EnergyModifier
    {
        private const string RAW = "Raw ";
        private const string COOKED = "Cooked ";
        public Cookable() : base() { }

        public bool IsCooked { get { return Current > 0; } }

        public override string ToString()
        {
            return Current > 0 ? COOKED : RAW;
        }
    }
}
