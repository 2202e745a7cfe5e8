/*
 * Holds one default field, a new-agents delay of 40; ToString returns a fixed label.
 */
namespace BellaNex.Defaults.CA
{
    public class Melvofen_CA_AttributesDefaults
    {
        [FieldKey(PersistMode2.Default2)]
        internal int _NewAgentsDelayTime = 40;

        public Melvofen_CA_AttributesDefaults()
        {

        }
        public override string ToString()
        {
            return $"UnitsDefaults";
        }
    }
}
