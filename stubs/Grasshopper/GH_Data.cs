// Stand-in for Grasshopper (not served here): data trees (GH_Path, IGH_Structure, GH_Structure<T>, DataTree<T>).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    public class GH_Path : IComparable<GH_Path>
    {
        private readonly int[] m_indices;
        public GH_Path(params int[] indices) { m_indices = indices == null || indices.Length == 0 ? new[] { 0 } : (int[])indices.Clone(); }
        public int[] Indices => (int[])m_indices.Clone();
        public GH_Path AppendElement(int index) => new GH_Path(m_indices.Concat(new[] { index }).ToArray());
        public int CompareTo(GH_Path other)
        {
            if (other is null) return 1;
            for (int i = 0; i < Math.Min(m_indices.Length, other.m_indices.Length); i++)
                if (m_indices[i] != other.m_indices[i]) return m_indices[i].CompareTo(other.m_indices[i]);
            return m_indices.Length.CompareTo(other.m_indices.Length);
        }
        public override bool Equals(object obj) => obj is GH_Path p && CompareTo(p) == 0;
        public override int GetHashCode() { int h = 17; foreach (var i in m_indices) h = h * 31 + i; return h; }
        public override string ToString() => "{" + string.Join(";", m_indices) + "}";
    }

    public interface IGH_Structure
    {
        IList<GH_Path> Paths { get; }
        int PathCount { get; }
        bool IsEmpty { get; }
        IList get_Branch(GH_Path path);
        IList get_Branch(int index);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
    }

    // What GH_Structure<T> and DataTree<T> share: branches kept by path, paths in order.
    public abstract class GH_PathStore<T> : IEnumerable<T>
    {
        private protected readonly List<GH_Path> m_paths = new List<GH_Path>();
        private protected readonly Dictionary<GH_Path, List<T>> m_data = new Dictionary<GH_Path, List<T>>();

        public IList<GH_Path> Paths => m_paths.AsReadOnly();
        public int DataCount => m_data.Values.Sum(b => b.Count);

        public List<T> EnsurePath(GH_Path path)
        {
            if (m_data.TryGetValue(path, out var b)) return b;
            b = new List<T>();
            int i = m_paths.BinarySearch(path);
            m_paths.Insert(i < 0 ? ~i : i, path);
            m_data[path] = b;
            return b;
        }
        public IEnumerator<T> GetEnumerator() => m_paths.SelectMany(p => m_data[p]).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GH_Structure<T> : GH_PathStore<T>, IGH_Structure where T : IGH_Goo
    {

        public GH_Structure() { }
        public GH_Structure(GH_Structure<T> other, bool shallowCopy)
        {
            foreach (var p in other.m_paths)
                AppendRange(shallowCopy ? other.m_data[p] : other.m_data[p].Select(x => x == null ? x : (T)x.Duplicate()), p);
        }

        public IList<List<T>> Branches => m_paths.Select(p => m_data[p]).ToList();
        public int PathCount => m_paths.Count;
        public bool IsEmpty => DataCount == 0;
        public List<T> this[GH_Path path] => m_data.TryGetValue(path, out var b) ? b : null;
        public List<T> get_Branch(GH_Path path) => this[path];
        public List<T> get_Branch(int index) => m_data[m_paths[index]];
        IList IGH_Structure.get_Branch(GH_Path path) => this[path];
        IList IGH_Structure.get_Branch(int index) => get_Branch(index);

        public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
        public void Clear() { m_paths.Clear(); m_data.Clear(); }
        public IEnumerable<IGH_Goo> AllData(bool skipNulls) => this.Where(x => !skipNulls || x != null).Cast<IGH_Goo>();
        public List<T> FlattenData() => this.ToList();
        public void Flatten() => Flatten(new GH_Path(0));
        public void Flatten(GH_Path path) { var all = FlattenData(); Clear(); EnsurePath(path).AddRange(all); }
        public override string ToString() => $"Tree (PathCount={PathCount} DataCount={DataCount})";
    }
}

namespace Grasshopper
{
    public interface IGH_DataTree
    {
        IList<GH_Path> Paths { get; }
        IList Branch(GH_Path path);
    }

    public class DataTree<T> : Kernel.Data.GH_PathStore<T>, IGH_DataTree
    {

        public DataTree() { }

        public List<List<T>> Branches => m_paths.Select(p => m_data[p]).ToList();
        public int BranchCount => m_paths.Count;
        public List<T> Branch(GH_Path path) => m_data.TryGetValue(path, out var b) ? b : null;
        public List<T> Branch(int index) => m_data[m_paths[index]];
        IList IGH_DataTree.Branch(GH_Path path) => Branch(path);

        public void Add(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AddRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
        public List<T> AllData() => this.ToList();
        public override string ToString() => $"Tree {{{BranchCount}}}";
    }
}
