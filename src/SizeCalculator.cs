/*
 * Counts the bytes a value takes as a varint, seven bits per byte.
 */
using System;

namespace valvivex {
	public static class SizeCalculator {
		public static uint ComputeRawVarint32Size(int value) {
			// Negative values are sign-extended to 64 bits, so they take ten bytes.
			if (value < 0) return 10;
			return ComputeRawVarint32Size((uint)value);
		}
		public static uint ComputeRawVarint32Size(uint value) {
			return ComputeRawVarint64Size((ulong)value);
		}
		public static uint ComputeRawVarint64Size(long value) {
			if (value < 0) return 10;
			return ComputeRawVarint64Size((ulong)value);
		}
		public static uint ComputeRawVarint64Size(ulong value) {
			uint lSize = 1;
			while ((value >>= 7) != 0)
				lSize++;
			return lSize;
		}
	}
}
