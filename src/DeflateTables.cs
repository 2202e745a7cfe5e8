/*
 * Holds the Deflate fixed Huffman codes and the length and distance base and extra-bit tables, all
 * filled once by the static constructor. It also holds the helpers that turn symbol frequencies
 * into length-limited code lengths, lengths into canonical codes, and codes into binary decoding
 * trees. The usual path is BuildLengths or BuildLengthsLimited, then CreateCodes, then BuildTrees.
 * RunLengthEncode packs a lengths array into the code-length alphabet. SplitLength, SplitDistance
 * and GetLengthInfo map between match values and symbols plus extra bits.
 */
using System;

internal sealed class DeflateTables
{
	internal static HuffmanCode[] LiteralCodes;
	internal static HuffmanCode[] DistanceCodes;
	internal static HuffmanTrees FixedTrees;
	/// <summary>
	/// Order in which code-length-code lengths are written in a dynamic block header.
	/// </summary>
	internal static readonly int[] CodeLengthOrder;
	internal static readonly int[] LengthBase;
	internal static readonly int[] LengthExtraBits;
	internal static readonly int[] DistanceBase;
	internal static readonly int[] DistanceExtraBits;
	/// <summary>
	/// FixedTrees is built last because it reads the two code arrays filled just before it.
	/// </summary>
	static DeflateTables()
	{
		DeflateTables.LiteralCodes = new HuffmanCode[288];
		DeflateTables.DistanceCodes = new HuffmanCode[32];
		DeflateTables.CodeLengthOrder = new int[]
		{
			16,
			17,
			18,
			0,
			8,
			7,
			9,
			6,
			10,
			5,
			11,
			4,
			12,
			3,
			13,
			2,
			14,
			1,
			15
		};
		DeflateTables.LengthBase = new int[]
		{
			3,
			4,
			5,
			6,
			7,
			8,
			9,
			10,
			11,
			13,
			15,
			17,
			19,
			23,
			27,
			31,
			35,
			43,
			51,
			59,
			67,
			83,
			99,
			115,
			131,
			163,
			195,
			227,
			258
		};
		DeflateTables.LengthExtraBits = new int[29];
		// Indexes 0-7 and 28 stay 0. Each group of four from index 8 gains one bit, so 8-11 get 1
		// and 24-27 get 5.
		int extra = 0;
		for (int i = 8; i < 28; i++)
		{
			if (i % 4 == 0)
			{
				extra++;
			}
			DeflateTables.LengthExtraBits[i] = extra;
		}
		DeflateTables.DistanceBase = new int[]
		{
			1,
			2,
			3,
			4,
			5,
			7,
			9,
			13,
			17,
			25,
			33,
			49,
			65,
			97,
			129,
			193,
			257,
			385,
			513,
			769,
			1025,
			1537,
			2049,
			3073,
			4097,
			6145,
			8193,
			12289,
			16385,
			24577
		};
		DeflateTables.DistanceExtraBits = new int[30];
		// Indexes 0-3 stay 0 and each pair from index 4 gains one bit, so 4-5 get 1 and 28-29 get
		// 13.
		extra = 0;
		for (int i = 4; i < 30; i++)
		{
			if (i % 2 == 0)
			{
				extra++;
			}
			DeflateTables.DistanceExtraBits[i] = extra;
		}
		// Fixed literal/length code: symbols 0-143 get 8 bits from 48, 144-255 get 9 bits from
		// 400, 256-279 get 7 bits from 0, and 280-287 get 8 bits from 192.
		for (int i = 0; i <= 143; i++)
		{
			DeflateTables.LiteralCodes[i].Code = 48 + i;
			DeflateTables.LiteralCodes[i].Length = 8;
		}
		for (int i = 144; i <= 255; i++)
		{
			DeflateTables.LiteralCodes[i].Code = 400 + i - 144;
			DeflateTables.LiteralCodes[i].Length = 9;
		}
		for (int i = 256; i <= 279; i++)
		{
			DeflateTables.LiteralCodes[i].Code = i - 256;
			DeflateTables.LiteralCodes[i].Length = 7;
		}
		for (int i = 280; i <= 287; i++)
		{
			DeflateTables.LiteralCodes[i].Code = 192 + i - 280;
			DeflateTables.LiteralCodes[i].Length = 8;
		}
		for (int i = 0; i <= 31; i++)
		{
			DeflateTables.DistanceCodes[i].Code = i;
			DeflateTables.DistanceCodes[i].Length = 5;
		}
		DeflateTables.FixedTrees = DeflateTables.BuildTrees(DeflateTables.LiteralCodes, DeflateTables.DistanceCodes);
	}
	/// <summary>
	/// Reads b at every index of a, so b must be at least as long as a.
	/// </summary>
	internal static int DotProduct(int[] a, int[] b)
	{
		int sum = 0;
		for (int i = 0; i < a.Length; i++)
		{
			sum += a[i] * b[i];
		}
		return sum;
	}
	/// <summary>
	/// Bit cost of the symbols under the fixed codes, without extra bits. The frequency arrays may
	/// be at most 288 and 32 long.
	/// </summary>
	internal static int ComputeCost(int[] literalFrequencies, int[] distanceFrequencies)
	{
		int cost = 0;
		for (int i = 0; i < literalFrequencies.Length; i++)
		{
			cost += literalFrequencies[i] * DeflateTables.LiteralCodes[i].Length;
		}
		for (int i = 0; i < distanceFrequencies.Length; i++)
		{
			cost += distanceFrequencies[i] * DeflateTables.DistanceCodes[i].Length;
		}
		return cost;
	}
	internal static HuffmanCode[] CreateCodes(int[] lengths)
	{
		HuffmanCode[] codes = new HuffmanCode[lengths.Length];
		for (int i = 0; i < lengths.Length; i++)
		{
			codes[i].Length = lengths[i];
		}
		DeflateTables.AssignCanonicalCodes(codes);
		return codes;
	}
	/// <summary>
	/// Canonical assignment: counts codes per length, computes the first code of each length, then
	/// hands out consecutive codes in symbol order. Example: lengths [2,1,3,3] give first codes 0,
	/// 2 and 6, so the symbols get 2, 0, 6 and 7.
	/// </summary>
	internal static void AssignCanonicalCodes(HuffmanCode[] codes)
	{
		int maxLength = codes[0].Length;
		for (int i = 1; i < codes.Length; i++)
		{
			if (maxLength < codes[i].Length)
			{
				maxLength = codes[i].Length;
			}
		}
		int[] counts = new int[maxLength + 1];
		for (int i = 0; i < codes.Length; i++)
		{
			counts[codes[i].Length]++;
		}
		int[] nextCode = new int[maxLength + 1];
		int code = 0;
		// Zero-length symbols are cleared from the counts so they do not shift the first codes.
		counts[0] = 0;
		for (int bits = 1; bits <= maxLength; bits++)
		{
			// Addition binds tighter than the shift, so this is (code + count) << 1.
			code = code + counts[bits - 1] << 1;
			nextCode[bits] = code;
		}
		for (int i = 0; i < codes.Length; i++)
		{
			int length = codes[i].Length;
			if (length != 0)
			{
				codes[i].Code = nextCode[length];
				nextCode[length]++;
			}
		}
	}
	internal static HuffmanTrees BuildTrees(HuffmanCode[] literalCodes, HuffmanCode[] distanceCodes)
	{
		return new HuffmanTrees
		{
			Literal = DeflateTables.BuildTree(literalCodes),
			Distance = DeflateTables.BuildTree(distanceCodes)
		};
	}
	/// <summary>
	/// Symbols with length 0 are left out, and each kept entry remembers its original index as the
	/// leaf symbol.
	/// </summary>
	internal static HuffmanNode BuildTree(HuffmanCode[] codes)
	{
		DeflateTables.SymbolEntry[] entries = new DeflateTables.SymbolEntry[codes.Length];
		int count = 0;
		for (int i = 0; i < codes.Length; i++)
		{
			if (codes[i].Length > 0)
			{
				DeflateTables.SymbolEntry entry = default(DeflateTables.SymbolEntry);
				entry.Symbol = codes[i];
				entry.Index = (ushort)i;
				entries[count++] = entry;
			}
		}
		return DeflateTables.BuildNode(entries, count, 0, 0);
	}
	/// <summary>
	/// Splits the entries by the code bit at this depth: 0 goes to Left and 1 goes to Right. A node
	/// becomes a leaf when an entry's whole code equals the path prefix.
	/// </summary>
	private static HuffmanNode BuildNode(DeflateTables.SymbolEntry[] entries, int count, int prefix, int depth)
	{
		DeflateTables.SymbolEntry[] zeros = new DeflateTables.SymbolEntry[count];
		DeflateTables.SymbolEntry[] ones = new DeflateTables.SymbolEntry[count];
		HuffmanNode node = new HuffmanNode();
		node.IsLeaf = false;
		int oneCount;
		int zeroCount;
		oneCount = (zeroCount = 0);
		for (int i = 0; i < count; i++)
		{
			DeflateTables.SymbolEntry entry = entries[i];
			if (entry.Symbol.Length == depth && entry.Symbol.Code == prefix)
			{
				node.IsLeaf = true;
				node.Symbol = entry.Index;
				continue;
			}
			// Bits are read most significant first, so depth 0 tests the top bit of the code.
			if ((entry.Symbol.Code >> entry.Symbol.Length - depth - 1 & 1) != 0)
			{
				ones[oneCount++] = entry;
			}
			else
			{
				zeros[zeroCount++] = entry;
			}
		}
		// Leaves get no children. A branch with no entries stays null.
		if (!node.IsLeaf)
		{
			if (zeroCount > 0)
			{
				node.Left = DeflateTables.BuildNode(zeros, zeroCount, prefix << 1, depth + 1);
			}
			if (oneCount > 0)
			{
				node.Right = DeflateTables.BuildNode(ones, oneCount, prefix << 1 | 1, depth + 1);
			}
		}
		return node;
	}
	internal static void GetLengthInfo(int symbol, out int baseLength, out int extraBits)
	{
		// Expects a length symbol in 257-285.
		baseLength = DeflateTables.LengthBase[symbol - 257];
		extraBits = DeflateTables.LengthExtraBits[symbol - 257];
	}
	/// <summary>
	/// Example: length 12 is not in LengthBase, so the insertion point 9 minus one gives index 8,
	/// that is symbol 265 with extra value 1 in 1 bit. Length 258 matches exactly at index 28, that
	/// is symbol 285 with no extra bits.
	/// </summary>
	internal static void SplitLength(int length, out int symbol, out int extraValue, out int extraBits)
	{
		int index = Array.BinarySearch<int>(DeflateTables.LengthBase, length);
		if (index < 0)
		{
			// The complement of a negative result is the index of the first larger base, so one
			// less is the largest base not above the value.
			index = ~index - 1;
		}
		symbol = index + 257;
		extraValue = length - DeflateTables.LengthBase[index];
		extraBits = DeflateTables.LengthExtraBits[index];
	}
	/// <summary>
	/// Example: distance 6 falls between bases 5 and 7, giving symbol 4 with extra value 1 in 1
	/// bit.
	/// </summary>
	internal static void SplitDistance(int distance, out int symbol, out int extraValue, out int extraBits)
	{
		int index = Array.BinarySearch<int>(DeflateTables.DistanceBase, distance);
		if (index < 0)
		{
			index = ~index - 1;
		}
		symbol = index;
		extraValue = distance - DeflateTables.DistanceBase[index];
		extraBits = DeflateTables.DistanceExtraBits[index];
	}
	internal static int[] BuildLengthsLimited(int[] frequencies, int maxLength)
	{
		return DeflateTables.CodeLengthBuilder.CalculateLengths(frequencies, maxLength);
	}
	internal static int[] BuildLengths(int[] frequencies)
	{
		// 15 is the longest code length Deflate allows.
		return DeflateTables.CodeLengthBuilder.CalculateLengths(frequencies, 15);
	}
	/// <summary>
	/// Number of extra bits that follow each repeat symbol of the code-length alphabet.
	/// </summary>
	internal static int GetRepeatExtraBits(int symbol)
	{
		switch (symbol)
		{
		case 16:
			return 2;
		case 17:
			return 3;
		case 18:
			return 7;
		default:
			return 0;
		}
	}
	/// <summary>
	/// Output interleaves symbols with their extra values. 16 repeats the previous length 3-6
	/// times, 17 writes 3-10 zeros and 18 writes 11-138 zeros. Example: 5,5,5,5,5 gives 5,16,1.
	/// </summary>
	internal static int[] RunLengthEncode(int[] lengths, int offset, int count)
	{
		IntList output = new IntList();
		int pos = 0;
		while (pos < count)
		{
			if (lengths[offset + pos] == 0)
			{
				int run = 0;
				do
				{
					run++;
				}
				while (pos + run < count && run < 138 && lengths[offset + pos + run] == 0);
				// Runs of one or two zeros are cheaper written out as plain zeros.
				if (run < 3)
				{
					if (run >= 1)
					{
						output.Add(0);
					}
					if (run >= 2)
					{
						output.Add(0);
					}
				}
				else if (run < 11)
				{
					output.Add(17);
					output.Add(run - 3);
				}
				else
				{
					output.Add(18);
					output.Add(run - 11);
				}
				pos += run;
			}
			else
			{
				int value = lengths[offset + pos++];
				output.Add(value);
				int repeat = 0;
				// Equal lengths after the first value are only folded into a 16 when there are at
				// least three of them. Otherwise they are emitted one by one on later passes.
				while (pos + repeat < count && repeat < 6 && lengths[offset + pos + repeat] == value)
				{
					repeat++;
				}
				if (repeat >= 3)
				{
					output.Add(16);
					output.Add(repeat - 3);
					pos += repeat;
				}
			}
		}
		return output.ToArray();
	}
	public DeflateTables()
	{
	}
	private sealed class CodeLengthBuilder
	{
		/// <summary>
		/// Sorts symbols by frequency while keeping their indexes, drops the zero-frequency ones,
		/// computes lengths for the rest and maps them back. Unused symbols get length 0.
		/// </summary>
		internal static int[] CalculateLengths(int[] frequencies, int maxLength)
		{
			int[] order = new int[frequencies.Length];
			for (int i = 0; i < order.Length; i++)
			{
				order[i] = i;
			}
			int[] sorted = new int[frequencies.Length];
			Array.Copy(frequencies, sorted, frequencies.Length);
			Array.Sort<int, int>(sorted, order);
			int skip = 0;
			while (skip < sorted.Length && sorted[skip] == 0)
			{
				skip++;
			}
			int[] nonZero = new int[sorted.Length - skip];
			Array.Copy(sorted, skip, nonZero, 0, nonZero.Length);
			int[] lengths;
			if (nonZero.Length == 0)
			{
				lengths = new int[0];
			}
			else if (nonZero.Length == 1)
			{
				lengths = new int[]
				{
					1
				};
			}
			else
			{
				lengths = DeflateTables.CodeLengthBuilder.PackageMerge(nonZero, maxLength);
			}
			int[] result = new int[frequencies.Length];
			for (int i = 0; i < lengths.Length; i++)
			{
				result[order[i + skip]] = lengths[i];
			}
			return result;
		}
		/// <summary>
		/// Package-merge on ascending weights. Each level merges the paired packages of the level
		/// below with the original weights. A backward walk from the top level then counts how
		/// often each weight is chosen, and that count is its code length.
		/// </summary>
		private static int[] PackageMerge(int[] weights, int maxLength)
		{
			int count = weights.Length;
			int[][] levels = new int[maxLength][];
			levels[0] = weights;
			int[] packages = new int[weights.Length / 2];
			for (int i = 0; i < packages.Length; i++)
			{
				packages[i] = weights[i * 2] + weights[i * 2 + 1];
			}
			for (int level = 1; level < maxLength; level++)
			{
				int[] merged = DeflateTables.CodeLengthBuilder.MergeSorted(packages, weights);
				levels[level] = merged;
				packages = new int[merged.Length / 2];
				for (int i = 0; i < packages.Length; i++)
				{
					packages[i] = merged[i * 2] + merged[i * 2 + 1];
				}
			}
			int[] result = new int[count];
			// The top level contributes 2*(n-1) items. Each package picked there takes the next
			// level's item count from packaged.
			int take = count - 1;
			for (int level = maxLength - 1; level >= 0; level--)
			{
				int[] row = levels[level];
				int packaged = 0;
				int symbol = 0;
				for (int k = 0; k < take * 2; k++)
				{
					// Ties put weights before packages, so a value equal to the next unused weight
					// is counted as that weight.
					if (symbol < weights.Length && weights[symbol] == row[k])
					{
						result[symbol]++;
						symbol++;
					}
					else
					{
						packaged++;
					}
				}
				take = packaged;
			}
			return result;
		}
		/// <summary>
		/// Merges two ascending arrays. On equal values the element from b comes first.
		/// </summary>
		private static int[] MergeSorted(int[] a, int[] b)
		{
			int[] result = new int[a.Length + b.Length];
			int i = 0;
			int j = 0;
			int k = 0;
			while (i < a.Length && j < b.Length)
			{
				if (a[i] < b[j])
				{
					result[k++] = a[i++];
				}
				else
				{
					result[k++] = b[j++];
				}
			}
			while (i < a.Length)
			{
				result[k++] = a[i++];
			}
			while (j < b.Length)
			{
				result[k++] = b[j++];
			}
			return result;
		}
		public CodeLengthBuilder()
		{
		}
	}
	/// <summary>
	/// A code paired with the symbol index it belongs to.
	/// </summary>
	private struct SymbolEntry
	{
		internal HuffmanCode Symbol;
		internal ushort Index;
	}
}
