/*
 * Holds tunable influence weights and limits for the simulation, and Default_1 builds a named
 * preset of them. Serialization goes through the custom converter named in the attribute, and the
 * display name is marked to be skipped in JSON.
 */
using GH_IO.Serialization;
using Newtonsoft.Json;
using SixLabors.ImageSharp;
using System.Text.Json;
namespace BellaNex.DefaultParameters
{

    [JsonConverter(typeof(Melvofen_CA_SimulationDefaultsConverter))]
    public class Melvofen_CA_SimulationDefaults
    {
        [JsonIgnore]
        public string _Name;
        private string _json;

        public double _AgeInfluence;
        public double _MassInfluence;
        public double _HeightInfluence;
        public double _SocialToleranceInfluence;
        public double _TimeMonthInfluence;

        public double _SociabilityTolerance;
        public bounds _InteractionTime;


        #region Predefined Variable Functions
        public static Melvofen_CA_SimulationDefaults Default_1()
        {
            // String concatenation turns the integer into text, giving the name "Preset 1".
            string name = "Preset " + 1;
            var defaults = new Melvofen_CA_SimulationDefaults
            {
                _Name = name,
                _AgeInfluence = 5,
                _MassInfluence = 1,
                _HeightInfluence = 0.5,
                _SocialToleranceInfluence = 0,
                _TimeMonthInfluence = 0,
                _SociabilityTolerance = 0.1,
                _InteractionTime = new bounds(10.00, 20.00)
            };
            return defaults;
        }
        #endregion



    }
}
