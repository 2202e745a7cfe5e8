/*
 * Holds no defaults: the constructor does nothing and ToString returns an empty string, so an
 * instance carries no state.
 */
using BellaNex.Archive.v1._1._0.CustomObjectClasses;

namespace BellaNex.Archive.v1._1._0.DefaultParameters
{
#pragma warning disable CS0169 // Field is never used
    public class Melvofen_CA_AttributesDefaults
    {
        public Melvofen_CA_AttributesDefaults()
        {

        }

        public override string ToString()
        {
            return "";
        }
    }
}
