/*
 * Builds a per-agent record of traits from an agent type, with a global seed and two indices as
 * the only other inputs, so identical inputs always reproduce the same agent. The constructor
 * first derives a deterministic Guid and an integer seed from those inputs. It then creates one
 * Random from that seed and draws the gate, targets and every trait from it in a fixed order.
 * Clone copies all values and rebuilds the collections and the generator.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using BellaNex.Infrastructure.Serialization;
using Rhino.Geometry;

namespace BellaNex.Domain.Physics;

/// <summary>
///     Holds the sampled characteristics of a single agent, derived from its agent type.
/// </summary>
public class Melvofen_Physics_AgentCharacteristics
{
    #region Private Variables

    /// <summary>
    /// The fields marked with FieldKey hold the sampled traits. The block after them, which carries
    /// no FieldKey, holds the working state: the seed, the generator, the journey length, the path
    /// and the two spreads.
    /// </summary>
    [FieldKey(PersistMode2.Default2)]
    internal string _AgentType;
    [FieldKey(PersistMode2.Default2)]
    internal Tuple<int, int> _ID;
    [FieldKey(PersistMode2.Default2)]
    internal Guid _Guid;
    [FieldKey(PersistMode2.Default2)]
    internal Melvofen_Physics_Program _Gate;
    [FieldKey(PersistMode2.Default2)]
    internal List<Melvofen_Physics_Program> _Targets;
    [FieldKey(PersistMode2.Default2)]
    internal double _Sociability;
    [FieldKey(PersistMode2.Default2)]
    internal int _Age;
    [FieldKey(PersistMode2.Default2)]
    internal double _Mass;
    [FieldKey(PersistMode2.Default2)]
    internal double _Height;
    [FieldKey(PersistMode2.Default2)]
    internal double _Fitness;
    [FieldKey(PersistMode2.Default2)]
    internal double _PersonalSpace;
    [FieldKey(PersistMode2.Default2)]
    internal double _BaseVelocity;
    [FieldKey(PersistMode2.Default2)]
    internal double _Awareness;
    [FieldKey(PersistMode2.Default2)]
    internal double _Randomness;
    
    /// <summary>
    /// Random is always rebuilt from Seed, both in the constructor and in Clone, so its sequence
    /// restarts from the same point for the same Seed.
    /// </summary>
    internal int Seed;
    internal Random Random;
    internal int JourneyLength;
    internal List<Point3d> Path = new();
    internal double HeadingSpread = ConstantSource.d(8);
    internal double SpeedSpread = ConstantSource.d(8);

    #endregion Private Variables
    #region Constructors

    /// <summary>
    ///     Default constructor used for Serialization.
    /// </summary>
    public Melvofen_Physics_AgentCharacteristics() { }

    /// <summary>
    ///     Used to inherit traits from and declare new variables.
    /// </summary>
    /// <param name="agentType"></param>
    /// <param name="globalSeed"></param>
    /// <param name="i"></param>
    /// <param name="j"></param>
    public Melvofen_Physics_AgentCharacteristics(Melvofen_Physics_AgentType agentType, int globalSeed, int i, int j) : this(agentType, default, globalSeed, i, j) { }

    /// <summary>
    ///     Used to inherit traits from and declare new variables.
    /// </summary>
    /// <param name="attributes"></param>
    /// <param name="spread"></param>
    /// <param name="globalSeed"></param>
    /// <param name="i"></param>
    /// <param name="j"></param>
    internal Melvofen_Physics_AgentCharacteristics(Melvofen_Physics_AgentType attributes, Position2D spread, int globalSeed, int i, int j)
    {
        _AgentType = attributes._Name;
        _ID = new Tuple<int, int>(i, j);
        _Guid = this.CreateGuid(attributes._Name, globalSeed, i, j);
        JourneyLength = attributes._JourneyLength;
        // Both spreads are overwritten from spread.X and spread.Y even when the public constructor
        // passes a default Position2D. The ConstantSource initializers therefore only survive the
        // parameterless constructor.
        HeadingSpread = spread.X;
        SpeedSpread = spread.Y;
        Seed = this.ComputeSeed(globalSeed, i, j);
        // Random must exist before any Select or Sample call. Every draw below comes from this
        // single sequence, so reordering these calls changes every sampled value for the same
        // seed.
        Random = new Random(Seed);
        // The gate is chosen before the targets because SelectTargets skips any target sharing
        // _Gate's location.
        _Gate = this.SelectGate(attributes);
        _Targets = this.SelectTargets(attributes, _Gate);
        _Sociability = this.SampleSociability(attributes);
        _Age = this.SampleAge(attributes);
        _Mass = this.SampleMass(attributes);
        _Height = this.SampleHeight(attributes);
        _Fitness = this.SampleFitness(attributes);
        _PersonalSpace = this.SamplePersonalSpace(attributes);
        _BaseVelocity = this.SampleBaseVelocity(attributes);
        _Awareness = this.SampleAwareness(attributes);
        _Randomness = this.SampleRandomness(attributes);
    }

    #endregion Constructors
    #region Private Methods

    // One seed per agent, used to keep re-randomizing values consistently whenever identical inputs are used.
    private int ComputeSeed(int globalSeed, int i, int j)
    {
        // Multiplies i by one constant, adds globalSeed, then XORs the result with j offset by a
        // second constant. Overflow wraps silently in the default unchecked context, and the
        // result is still a valid seed.
        return (globalSeed + i * ConstantSource.a(119)) ^ (j + ConstantSource.a(120));
    }

    private Guid CreateGuid(string name, int globalSeed, int i, int j)
    {
        // The hash input joins name, seed and indices with colons, so the same four inputs always
        // yield the same Guid.
        string text = $"{name}:{globalSeed}:{i}:{j}";
        byte[] hashBytes = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
        byte[] guidBytes = new byte[16];
        // Only the first 16 of SHA-256's 32 bytes are kept.
        Array.Copy(hashBytes, guidBytes, guidBytes.Length);
        // Byte 7 keeps its low four bits and byte 8 is masked. Each then has fixed constant bits
        // ORed in, so these bits are identical for every agent.
        guidBytes[7] = (byte)(guidBytes[7] & 0x0F | ConstantSource.a(42));
        guidBytes[8] = (byte)(guidBytes[8] & ConstantSource.a(61) | ConstantSource.a(121));
        return new Guid(guidBytes);
    }

    private Melvofen_Physics_Program SelectGate(Melvofen_Physics_AgentType agentType)
    {
        // Next's upper bound is exclusive, so the index ranges over 0 to Count - 1. If _Gates is
        // empty, Next(0, 0) returns 0 and the indexer throws.
        return agentType._Gates[Random.Next(0, agentType._Gates.Count)];
    }

    private List<Melvofen_Physics_Program> SelectTargets(Melvofen_Physics_AgentType agentType, Melvofen_Physics_Program gate)
    {
        List<Melvofen_Physics_Program> result = new List<Melvofen_Physics_Program>();
        // Shuffles a copy, so the agent type's own target list keeps its order.
        List<Melvofen_Physics_Program> list = new List<Melvofen_Physics_Program>(agentType._Targets);
        GeometryHelpers.Shuffle(list, Random);

        // One slot is dropped only when the gate is among the targets and the list is exactly
        // JourneyLength long. Example: 4 targets including the gate with JourneyLength 4 gives
        // count 3; with 5 targets it stays 4.
        int count = list.Contains(gate) && list.Count == JourneyLength ? JourneyLength - 1 : JourneyLength;

        int index = 0;
        while (result.Count < count)
        {
            try
            {
                // Targets at the gate's location are skipped, so the index can move past the end
                // before count is reached.
                if (list[index]._Location != _Gate._Location)
                {
                    result.Add(list[index]);
                }
                index += 1;
            }
            catch
            {
                // Running off the end makes the list indexer throw, which ends the loop. The
                // result can therefore hold fewer than count targets.
                break;
            }
        }
        return result;
    }

    private int SampleAge(Melvofen_Physics_AgentType agentType)
    {
        // Floors then truncates to int, so a sample of 34.9 becomes 34.
        return (int)Math.Floor(DataHandling.SampleIntervalWith(agentType._SociabilityDefaults._AgeDomain, Random));
    }

    private double SampleSociability(Melvofen_Physics_AgentType agentType)
    {
        return DataHandling.SampleIntervalWith(agentType._Sociability, Random);
    }

    private double SampleMass(Melvofen_Physics_AgentType agentType)
    {
        return DataHandling.SampleIntervalWith(agentType._BehaviorDefaults._MassDomain, Random);
    }

    private double SampleHeight(Melvofen_Physics_AgentType agentType)
    {
        return DataHandling.SampleIntervalWith(agentType._BehaviorDefaults._HeightDomain, Random);
    }

    private double SampleBaseVelocity(Melvofen_Physics_AgentType agentType)
    {
        return DataHandling.SampleIntervalWith(agentType._BehaviorDefaults._BaseVelocityDomain, Random);
    }

    private double SampleFitness(Melvofen_Physics_AgentType agentType)
    {
        return DataHandling.SampleIntervalWith(agentType._BehaviorDefaults._FitnessDomain, Random);
    }

    private double SamplePersonalSpace(Melvofen_Physics_AgentType agentType)
    {
        return DataHandling.SampleIntervalWith(agentType._SociabilityDefaults._PersonalSpaceDomain, Random);
    }

    private double SampleAwareness(Melvofen_Physics_AgentType agentType)
    {
        // Awareness is rounded to one decimal, so a sample of 0.46 becomes 0.5.
        return Math.Round(DataHandling.SampleIntervalWith(agentType._BehaviorDefaults._Awareness, Random), 1);
    }

    private double SampleRandomness(Melvofen_Physics_AgentType agentType)
    {
        return DataHandling.SampleIntervalWith(agentType._BehaviorDefaults._Randomness, Random);
    }

    #endregion Private Methods

    internal Melvofen_Physics_AgentCharacteristics Clone()
    {
        // Scalar traits are copied as is, while the gate, targets and path are rebuilt below as
        // new instances. Random is re-created from Seed, so the copy's generator restarts rather
        // than continuing the original's sequence.
        Melvofen_Physics_AgentCharacteristics melvofen_Physics_AgentCharacteristics = new Melvofen_Physics_AgentCharacteristics
        {
            _ID = _ID,
            _Guid = _Guid,
            _Gate = _Gate.Clone(),
            _Targets = new List<Melvofen_Physics_Program>(),
            Path = new List<Point3d>(),
            _Sociability = _Sociability,
            _Age = _Age,
            _Mass = _Mass,
            _Height = _Height,
            _Fitness = _Fitness,
            _PersonalSpace = _PersonalSpace,
            _BaseVelocity = _BaseVelocity,
            _AgentType = _AgentType,
            Seed = Seed,
            Random = new Random(Seed),
            JourneyLength = JourneyLength,
            _Awareness = _Awareness,
            _Randomness = _Randomness,
            HeadingSpread = HeadingSpread,
            SpeedSpread = SpeedSpread
        };

        foreach (Melvofen_Physics_Program melvofen_Physics_Program in _Targets)
        {
            // Each target is replaced by its own Clone() result, so the new list does not share
            // elements with the original.
            melvofen_Physics_AgentCharacteristics._Targets.Add(melvofen_Physics_Program.Clone());
        }
        foreach (Point3d point3d in Path)
        {
            // Each point is copied into a fresh list, so later edits to either path leave the
            // other unchanged.
            melvofen_Physics_AgentCharacteristics.Path.Add(new Point3d(point3d));
        }
        return melvofen_Physics_AgentCharacteristics;
    }

    public override string ToString() => "{_AgentType}_{_Name}";
}
