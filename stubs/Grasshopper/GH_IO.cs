// Stand-in for GH_IO (not served here): GH_IO.Serialization writer/reader as one key-value store (GH_Chunk).
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GH_IO.Serialization
{
    public interface GH_IWriter
    {
        void SetBoolean(string itemName, bool value);
        void SetInt32(string itemName, int value);
        void SetDouble(string itemName, double value);
        void SetString(string itemName, string value);
        void SetDrawingColor(string itemName, Color value);
    }

    public interface GH_IReader
    {
        bool TryGetBoolean(string itemName, ref bool value);
        bool TryGetInt32(string itemName, ref int value);
        bool TryGetDouble(string itemName, ref double value);
        bool TryGetString(string itemName, ref string value);
        bool TryGetDrawingColor(string itemName, ref Color value);
    }

    public class GH_Chunk : GH_IWriter, GH_IReader
    {
        private readonly Dictionary<string, object> m_items = new Dictionary<string, object>();
        /// <summary>
        /// The chunk name is dropped, and items sit in one flat dictionary with no child chunks,
        /// unlike GH_IO chunks.
        /// </summary>
        public GH_Chunk(string name) { }

        public void SetBoolean(string itemName, bool value) => m_items[itemName] = value;
        public void SetInt32(string itemName, int value) => m_items[itemName] = value;
        public void SetDouble(string itemName, double value) => m_items[itemName] = value;
        public void SetString(string itemName, string value) => m_items[itemName] = value;
        public void SetDrawingColor(string itemName, Color value) => m_items[itemName] = value;

        private bool TryGet<T>(string itemName, ref T value) { if (m_items.TryGetValue(itemName, out var v) && v is T t) { value = t; return true; } return false; }
        public bool TryGetBoolean(string itemName, ref bool value) => TryGet(itemName, ref value);
        public bool TryGetInt32(string itemName, ref int value) => TryGet(itemName, ref value);
        public bool TryGetDouble(string itemName, ref double value) => TryGet(itemName, ref value);
        public bool TryGetString(string itemName, ref string value) => TryGet(itemName, ref value);
        public bool TryGetDrawingColor(string itemName, ref Color value) => TryGet(itemName, ref value);
    }
}
