/*
 * Holds no fields and only supplies the label "Agent attributes" through ToString.
 */
namespace BellaNex.DefaultParameters
{
    public class Melvofen_CA_AttributesDefaults
    {
        public Melvofen_CA_AttributesDefaults() { }

        public override string ToString() { return "Agent attributes"; }
    }
}
