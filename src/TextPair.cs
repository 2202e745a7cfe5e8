/// <summary>
/// A mutable pair of strings; Clone returns a new pair with the same key and value, so changing one
/// pair leaves the other unchanged.
/// </summary>
internal sealed class TextPair
{
    internal string Key { get; set; }

    internal string Value { get; set; }

    internal TextPair(string key, string value)
    {
        Key = key;
        Value = value;
    }

    internal TextPair Clone()
    {
        return new TextPair(Key, Value);
    }
}
