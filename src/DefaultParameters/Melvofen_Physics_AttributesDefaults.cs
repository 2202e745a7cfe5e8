/*
 * Carries no values; an instance only supplies an empty ToString result.
 */
using Grasshopper.Kernel;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_Physics_AttributesDefaults
    {
        public Melvofen_Physics_AttributesDefaults()
        {
        }

        public override string ToString()
        {
            return string.Empty;
        }
    }
}
