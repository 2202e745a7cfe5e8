// One symbol's DEFLATE Huffman code, as DeflateTables fills and reads it: a = the code's bits, b = its length in bits.
internal struct HuffmanCode
{
	internal int a;
	internal int b;
}
