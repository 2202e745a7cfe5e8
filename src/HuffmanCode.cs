// One symbol's DEFLATE Huffman code, as DeflateTables fills and reads it: Code = the code's bits, Length = its length in bits.
internal struct HuffmanCode
{
	internal int Code;
	internal int Length;
}
