/// <summary>
/// Pairs the literal/length and distance decoding trees.
/// </summary>
internal sealed class HuffmanTrees
{
	internal HuffmanNode Literal;
	internal HuffmanNode Distance;
	public HuffmanTrees()
	{
	}
}
