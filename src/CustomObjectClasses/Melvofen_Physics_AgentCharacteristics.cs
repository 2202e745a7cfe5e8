/*
 * Builds one agent's randomized profile from an agent type. A seed made from a global seed and the
 * agent's two indices drives a private Random. That generator picks a gate, a shuffled set of
 * targets and a value for each trait from the type's intervals. The constructor must call the
 * setters in its fixed order, because each one takes draws from the shared _MyRandom and
 * SetTargets reads the _Gate field set just before it. Return_Clone copies an agent, giving the
 * copy its own gate, target list and path points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Geometry.Delaunay;

using BellaNex.Constructors.Network;


namespace BellaNex.CustomObjectClasses
{
    public class Melvofen_Physics_AgentCharacteristics
    {
        //PRIVATE PROPERTIES
        internal string _AgentType;
        
        /// <summary>
        /// Holds the two indices the agent was created with; the same two values also feed its
        /// seed.
        /// </summary>
        internal Tuple<int, int> _ID;

        internal Guid _Guid;
        
        internal Melvofen_Physics_Program _Gate;
        
        internal List<Melvofen_Physics_Program> _Targets;

        internal double _Sociability;

        internal int _Age;

        internal double _Mass;
        internal double _Height;
        internal double _Fitness;

        internal double _PersonalSpace;

        internal double _BaseVelocity;

        internal double _Awareness;

        internal double _Randomness;

        /*MISC*/
        internal int _AgentSeed, _JourneyLength;
        /// <summary>
        /// Seeded with _AgentSeed, so the same global seed and indices always produce the same
        /// agent.
        /// </summary>
        internal Random _MyRandom;
        /// <summary>
        /// Starts empty; the constructor never fills it, and only Return_Clone copies it.
        /// </summary>
        internal List<Point3d> _PathPositions = new List<Point3d>();



        //CONSTRUCTORS
        public Melvofen_Physics_AgentCharacteristics()
        {
        }

        public Melvofen_Physics_AgentCharacteristics(Melvofen_Physics_AgentType agentType, int globalSeed, int i, int j)
        {
            /*HOUSEKEEPING PROPERTIES*/
            _AgentType = agentType._Name;

            _ID = new Tuple<int, int>(i, j);

            _Guid = Guid.NewGuid();

            _JourneyLength = agentType._JourneyLength;

            _AgentSeed = GenerateAgentSeed(globalSeed, i, j);

            // Every later setter draws from this generator in the order below, so moving or adding
            // a call changes every value after it for the same seed.
            _MyRandom = new Random(_AgentSeed);

            /*PRIMARY AGENT CHARACTERISTICS*/
            _Gate = SetGate(agentType);

            // Must follow SetGate, because SetTargets compares against the _Gate field rather than
            // only its parameter.
            _Targets = SetTargets(agentType, _Gate);

            _Sociability = SetSociability(agentType);

            /*BEHAVIORAL CHARACTERISTICS*/
            //Demographic data
            _Age = Seed_Age(agentType);

            _Mass = SetMass(agentType);
            _Height = SetHeight(agentType);
            _Fitness = SetFitness(agentType);

            //Proxemic Data
            _PersonalSpace = SetPersonalSpace(agentType);
            
            //Misc Data
            _BaseVelocity = SetBaseVelocity(agentType);
            _Awareness = SetAwareness(agentType);
            _Randomness = SetRandomness(agentType);
        }
        //PRIVATE METHODS
        int GenerateAgentSeed(int a, int b, int c)
        {
            // Mixes the three inputs into one int; for example a=1, b=2, c=3 gives 703 XOR 253516
            // = 253171. Unless checked arithmetic is enabled, large inputs wrap instead of
            // throwing.
            return (int)((a + (b * 351)) ^ (c + 253513));
        }

        Melvofen_Physics_Program SetGate(Melvofen_Physics_AgentType _m)
        {
            Melvofen_Physics_Program gate;

            // Random.Next excludes its upper bound, so any index from 0 to Count-1 can be picked;
            // an empty _Gates list yields index 0 and the lookup throws.
            gate = _m._Gates[_MyRandom.Next(0, _m._Gates.Count)];

            return gate;
        }

        List<Melvofen_Physics_Program> SetTargets(Melvofen_Physics_AgentType _m, Melvofen_Physics_Program _g)
        {
            List<Melvofen_Physics_Program> setOfTargets = new();

            // Copies the type's list so shuffling leaves _m._Targets in its original order.
            List<Melvofen_Physics_Program> targets = new(_m._Targets);

            //Randomize order
            Shuffle.Iterate<Melvofen_Physics_Program>(targets, _MyRandom);

            //Sets journeyLength based on its demographic
            int journeyLength;

            // If the gate is among the targets and they exactly fill the journey, one slot is
            // dropped because the gate will be skipped; e.g. 3 targets including the gate with
            // _JourneyLength 3 gives 2.
            if (targets.Contains(_g) && targets.Count == _m._JourneyLength)
            {
                journeyLength = _m._JourneyLength - 1;
            }
            else
            {
                journeyLength = _m._JourneyLength;
            }

            // Runs until enough targets are collected; when i passes the list end the indexer
            // throws and the catch ends the loop, so fewer than journeyLength targets can come
            // back.
            for (int i = 0; setOfTargets.Count < journeyLength; ++i)
            {
                try
                {
                    // Skips any target at the gate's location, compared by position rather than by
                    // object identity.
                    if (targets[i]._Location != _Gate._Location)
                    {
                        setOfTargets.Add(targets[i]);
                    }
                }
                catch
                {
                    break;
                }
            }

            return setOfTargets;
        }

        int Seed_Age(Melvofen_Physics_AgentType _m)
        {
            int result;

            // ParameterAt maps the 0-to-1 draw linearly onto the interval and Floor keeps whole
            // years; e.g. 0.37 over 18 to 65 gives 35.39, stored as 35.
            result = (int)Math.Floor(_m._SociabilityDefaults._AgeDomain.ParameterAt(_MyRandom.NextDouble()));

            return result;
        }
       
        double SetSociability(Melvofen_Physics_AgentType _m)
        {
            double setData;

            // Sociability comes from the type's own interval, not from _SociabilityDefaults like
            // age and personal space.
            setData = _m._Sociability.ParameterAt(_MyRandom.NextDouble());

            return setData;
        }

        double SetMass(Melvofen_Physics_AgentType _m)
        {
            double a;

            // One uniform draw mapped onto the type's interval, as in the other setters; e.g. 0.5
            // over 50 to 90 gives 70.
            a = _m._BehaviorDefaults._MassDomain.ParameterAt(_MyRandom.NextDouble());

            return a;
        }

        double SetHeight(Melvofen_Physics_AgentType _m)
        {
            double a;

            a = _m._BehaviorDefaults._HeightDomain.ParameterAt(_MyRandom.NextDouble());

            return a;
        }

        double SetFitness(Melvofen_Physics_AgentType _m)
        {
            double result;

            result = _m._BehaviorDefaults._FitnessDomain.ParameterAt(_MyRandom.NextDouble());

            return result;
        }

        double SetPersonalSpace(Melvofen_Physics_AgentType _m)
        {
            double a;

            a = _m._SociabilityDefaults._PersonalSpaceDomain.ParameterAt(_MyRandom.NextDouble());

            return a;
        }

        double SetBaseVelocity(Melvofen_Physics_AgentType _m)
        {
            double a;

            a = _m._BehaviorDefaults._BaseVelocityDomain.ParameterAt(_MyRandom.NextDouble());

            return a;
        }

        double SetAwareness(Melvofen_Physics_AgentType _m)
        {
            double a;

            // Rounded to one decimal, so a mapped value of 0.46 is stored as 0.5.
            a = Math.Round(_m._BehaviorDefaults._Awareness.ParameterAt(_MyRandom.NextDouble()), 1);

            return a;
        }

        double SetRandomness(Melvofen_Physics_AgentType _m)
        {
            double setData;

            setData = _m._BehaviorDefaults._Randomness.ParameterAt(_MyRandom.NextDouble());

            return setData;
        }

        //PUBLIC METHODS

        //Clone Method
        internal Melvofen_Physics_AgentCharacteristics Return_Clone()
        {
            // Value fields are copied directly, but _MyRandom is rebuilt from _AgentSeed, so the
            // clone's generator starts again at the seed rather than continuing from the
            // original's position.
            Melvofen_Physics_AgentCharacteristics _headsNeckSides = new Melvofen_Physics_AgentCharacteristics()
            {
                _ID = _ID,

                _Guid = _Guid,

                _Gate = _Gate.Return_Clone(),
                _Targets = new List<Melvofen_Physics_Program>(),
                _PathPositions = new List<Point3d>(),

                _Sociability = _Sociability,

                _Age = _Age,
                _Mass = _Mass,
                _Height = _Height,
                _Fitness = _Fitness,

                _PersonalSpace = _PersonalSpace,

                _BaseVelocity = _BaseVelocity,

                _AgentType = _AgentType,
                _AgentSeed = _AgentSeed,
                _MyRandom = new Random(_AgentSeed),
                _JourneyLength = _JourneyLength,
                _Awareness = _Awareness,
                _Randomness = _Randomness,
            };

            // Each target is added as its own Return_Clone result into the clone's new list, and
            // each path point goes into a fresh list, so the two objects don't share collections.
            foreach (Melvofen_Physics_Program _target in _Targets)
            {
                _headsNeckSides._Targets.Add(_target.Return_Clone());
            }

            foreach (Point3d _position in _PathPositions)
            {
                _headsNeckSides._PathPositions.Add(new Point3d(_position));
            }

            return _headsNeckSides;
        }
        
        public override string ToString() {
            return ab.j("", 58518);
        }
    }
}
