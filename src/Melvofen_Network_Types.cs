/*
 * Represents an integer 3D grid cell with value equality and a matching hash, so cells can serve
 * as dictionary keys.
 */
using System;

internal struct CellCoord : IEquatable<CellCoord>
{
    internal int CellX;
    internal int CellY;
    internal int CellZ;
    internal CellCoord(int x, int y, int z) {
        CellX = x;
        CellY = y;
        CellZ = z;
    }
    public bool Equals(CellCoord other) => (CellX == other.CellX && CellY == other.CellY) && CellZ == other.CellZ;
    public override int GetHashCode() {
        // Folds the coordinates in from seed 17 with multiplier 23; for example, (0, 0, 0) hashes
        // to 17·23·23·23 = 206839.
        int hash = 17;
        hash = hash * 23 + CellX;
        hash = hash * 23 + CellY;
        hash = hash * 23 + CellZ;
        return hash;
    }
    public override string ToString() => $"({CellX}, {CellY}, {CellZ})";
}
