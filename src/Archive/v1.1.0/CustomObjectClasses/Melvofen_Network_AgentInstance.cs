/*
 * Models one simulated agent that follows a tree of path branches, one branch per target, and can
 * pause to dwell or to interact with neighbours. Progress lives in shared state: Priority selects
 * the branch, Cycle the point within it, StepIndex holds a dwell time and PhaseIndex an
 * interaction time. NextPathPoint moves Cycle forward until CanAdvance reports the branch end, and
 * AssignDwell then moves to the next branch. TryInteract filters the agents from FindNeighbors and
 * lets StartInteraction mark both partners. ReorientGeometry carries the optional character
 * geometry to the current location.
 */
using System;
using System.Collections.Generic;
using BellaNex.Archive.v1._1._0.DefaultParameters;
using BellaNex.Archive.v1._1._0.Utilities;
using Rhino.Geometry;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_Network_AgentInstance
    {
        [Persist(PersistTarget.Always)] internal Melvofen_Network_AgentCharacteristics _Characteristics = new();
        [Persist(PersistTarget.Always)] internal Melvofen_Network_AgentState _State = new();
        [Persist(PersistTarget.Always)] internal Melvofen_Network_AgentHistory _History = new();
        /// <summary>
        /// Not marked for persistence; it is only used when IsEnabled is true.
        /// </summary>
        internal Melvofen_Character Character = new();

        /// <summary>
        /// Leaves the field initializers in place; Clone relies on this to get an empty history.
        /// </summary>
        public Melvofen_Network_AgentInstance() { }

        public Melvofen_Network_AgentInstance(Melvofen_Network_AgentType agentType, int globalSeed, int i, int j)
        {
            _Characteristics = new(agentType, globalSeed, i, j);
            // The state starts at the gate location, so the characteristics must be built first.
            _State = new(_Characteristics._Gate._Location);

            bool createAgentCharacter = agentType._BehaviorDefaults._AgentCharacter.IsEnabled;

            if (createAgentCharacter)
            {
                Character = agentType._BehaviorDefaults._AgentCharacter.DuplicateCharacter();
                // Starting from the character's own plane lets ReorientGeometry's plane-to-plane
                // transform begin where the geometry actually is.
                _State.Orientation = Character._Plane;
            }
        }

        /// <summary>
        /// Returns true when Priority is out of range, or when the final branch is on its last
        /// point with StepIndex zero. Example: BranchCount 3, Priority 2, a 5-point branch, Cycle 4
        /// and StepIndex 0 give true, while Priority 1 gives false.
        /// </summary>
        internal bool HasNextBranch()
        {
            if (_State.Priority < 0 || _State.Priority >= _Characteristics.PathTree.BranchCount)
            {
                return true;
            }

            bool atBranchEnd = _State.Cycle >= _Characteristics.PathTree.Branch(_State.Priority).Count - 1 && _State.StepIndex == 0;

            return atBranchEnd && _State.Priority == _Characteristics.PathTree.BranchCount - 1;
        }

        internal List<Melvofen_Network_AgentInstance> FindNeighbors(SpatialGrid<Melvofen_Network_AgentInstance> a)
        {
            List<Melvofen_Network_AgentInstance> neighbors = a.GetNearby(this, _Characteristics._PersonalSpace);
            return neighbors;
        }

        internal bool TryInteract(List<Melvofen_Network_AgentInstance> a, Melvofen_Network_Environment b, Melvofen_Network_SimulationDefaults c)
        {
            Tuple<int, int> _ID = _Characteristics._ID;
            double _Sociability = _Characteristics._Sociability;
            double _Age = _Characteristics._Age;
            double _Sociab = CurveMath2.EvaluateCurve(b._Sociability, b._MilieuDefaults._TimeOfDay, b._MilieuDefaults._Month, b._NoiseLevel, c._TimeMonthInfluence);

            for (int e = 0; e < a.Count; e++)
            {
                Melvofen_Network_AgentInstance f = a[e];

                if (_ID == f._Characteristics._ID)
                {
                    continue;
                }

                // A partner already recorded in either history is not paired again, because
                // StartInteraction writes both histories.
                if (_History._PreviouslyInteractedAgents.Contains(f))
                {
                    continue;
                }

                // The same age limit is derived for every neighbour from AgeInfluence through a
                // linear mapping.
                double ageLimit = EasingMapper.Map(c._AgeInfluence, ValueHelper.d(0), ValueHelper.d(8), ValueHelper.d(34), ValueHelper.d(29), EasingMapper.Linear);

                if (Math.Abs(_Age - f._Characteristics._Age) > ageLimit)
                {
                    continue;
                }

                double g = CurveMath2.Identity(_Sociability);

                double difference = Math.Abs(g - f._Characteristics._Sociability);

                // The check is strict. Sociability 0.6 against 0.45 with tolerance 0.2 gives a
                // difference of 0.15, which passes.
                bool withinTolerance = difference < c._SociabilityTolerance;

                if (!withinTolerance)
                {
                    continue;
                }

                // The first neighbour that wins the random draw ends the loop, so each call starts
                // at most one interaction and earlier list entries get the first chance.
                if (_Characteristics.Random.NextDouble() < _Sociab)
                {
                    this.StartInteraction(f, c);
                    return true;
                }
            }

            return false;
        }

        internal bool CanAdvance()
        {
            // Becomes true exactly when NextPathPoint would throw for the current branch.
            return _State.Cycle >= _Characteristics.PathTree.Branch(_State.Priority).Count - 1;
        }

        internal void AssignDwell(int a, int b)
        {
            // The target is read before Priority is incremented, so the dwell belongs to the
            // target just reached.
            Melvofen_Network_Program target = _Characteristics._Targets[_State.Priority];

            // Random.Next excludes its upper bound, so Min 3 and Max 6 yield 3 to 5. It throws if
            // Min exceeds Max.
            int CreateDwellTime = _Characteristics.Random.Next((int)target._AttributesDefaults._DwellTime.Min, (int)target._AttributesDefaults._DwellTime.Max);

            _State.StepIndex = CreateDwellTime;
            _State.Priority += 1;
            _State.Cycle = 0;
            _State._CurrentStatus = TextLookup.j("", 63080);
        }

        internal Point3d NextPathPoint()
        {
            if (_State.Priority < 0 || _State.Priority >= _Characteristics.PathTree.BranchCount)
            {
                throw new ArgumentOutOfRangeException($"Branch Index [{_State.Priority}] is not within List index of the maximum Targets [{_Characteristics.PathTree.BranchCount}]. BranchID=[{_Characteristics._ID}].");
            }

            List<Point3d> targetNow = _Characteristics.PathTree.Branch(_State.Priority);

            if (targetNow is null)
            {
                throw new NullReferenceException($"Target within Branch has not been initialised. BranchID=[{_State.Priority}] //STATUS: CurrentTargetID=[{_Characteristics._ID}].");
            }

            // With 4 points and Cycle 2, Cycle becomes 3 and the fourth point is returned. With
            // Cycle 3 this throws.
            if (_State.Cycle + 1 >= targetNow.Count)
            {
                throw new ArgumentOutOfRangeException($"Target Index [{_State.Cycle}] is not within List index of the maximum Targets [{targetNow.Count}]. CurrentTargetID=[{_Characteristics._ID}].");
            }

            _State.Cycle += 1;
            return targetNow[_State.Cycle];
        }

        internal Melvofen_Network_AgentInstance Clone()
        {
            // History is not copied, so the clone starts with a fresh history from the field
            // initializer.
            Melvofen_Network_AgentInstance bo = new Melvofen_Network_AgentInstance
            {
                _Characteristics = _Characteristics.Clone(),
                _State = _State.Clone()
            };

            bool cAc = Character.IsEnabled;

            if (cAc)
            {
                bo.Character = Character.DuplicateCharacter();
                bo._State.Orientation = _State.Orientation;
            }

            return bo;
        }

        internal void RecordHistory()
        {
            // Each call adds one status and one location, so both lists grow by one per call.
            _History._ActiveTime += 1;
            _History._SocializationData.Add(_State._CurrentStatus);
            _History._Footpath.Add(_State._CurrentLocation);
        }

        /// <summary>
        /// Affects both 'this' and a
        /// </summary>
        private void StartInteraction(Melvofen_Network_AgentInstance a, Melvofen_Network_SimulationDefaults b)
        {
            // Both partners receive the same duration, upper bound excluded.
            int dt = _Characteristics.Random.Next((int)b._InteractionTime.Min, (int)b._InteractionTime.Max);

            _State._CurrentStatus = TextLookup.j("", 58890);
            a._State._CurrentStatus = TextLookup.j("", 58890);

            _State.PhaseIndex = dt;
            a._State.PhaseIndex = dt;

            _History._PreviouslyInteractedAgents.Add(a);
            a._History._PreviouslyInteractedAgents.Add(this);

            _History._SocialInteractions += 1;
            a._History._SocialInteractions += 1;
        }

        internal void ReorientGeometry()
        {
            if (!Character.IsEnabled)
            {
                return;
            }

            // Keeps the current Y axis as the heading. A zero axis is skipped because no plane can
            // be built from it.
            Vector3d xAxisC = _State.Orientation.YAxis;

            if (xAxisC.IsZero)
            {
                return;
            }

            // The cross product with world Z gives a horizontal X axis perpendicular to the
            // heading.
            Vector3d xAxisT = Vector3d.CrossProduct(xAxisC, Vector3d.ZAxis);

            Plane planeCh = new(_State._CurrentLocation, xAxisT, xAxisC);

            Transform transT = Transform.PlaneToPlane(_State.Orientation, planeCh);

            this.Character._Geometry.ForEach(act =>
            {
                act.Transform(transT);
            });

            // Storing the new plane makes the next call transform from where the geometry now
            // sits, rather than compounding onto a stale frame.
            _State.Orientation = planeCh;
        }

        public override string ToString()
        { return TextLookup.j("", 59533); }
    }
}
