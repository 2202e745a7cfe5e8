namespace BellaNex.Infrastructure.Algorithms;

// An agent's index paired with its X coordinate at one time step (Footpath's overtake count orders agents by X).
internal sealed class IndexXPair<TIndex, TX>
{
    internal IndexXPair(TIndex index, TX x)
    {
        Index = index;
        X = x;
    }

    internal TIndex Index { get; }

    internal TX X { get; }
}
