/*
 * Encodes ProtoItem messages into protocol-buffer wire bytes, appending them to one growing byte
 * list. Every field starts with a varint tag: the field number shifted left by three and ORed with
 * a WireType. Varints, zigzag varints, little-endian fixed-width values or length-prefixed blocks
 * follow the tag. ProtoItem.Write implementations call the public Write overloads field by field,
 * and nested messages re-enter the same instance through Write(uint, ProtoItem). The static
 * ToBytes drives one thread-local instance: it clears the buffer, lets the item write, copies the
 * bytes out and clears again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace valvivex{
	public class ProtoOutput {
		/// <summary>
		/// Tail of the ten-byte form of a negative 32-bit value. The first five bytes cover bits 0
		/// to 34, the four 0xFF bytes fill bits 35 to 62 with sign bits, and 0x01 carries bit 63,
		/// as for a sign-extended 64-bit value.
		/// </summary>
		private static readonly byte[] NEGATIVE_VAR_INT_SUFFIX = { 0xff, 0xff, 0xff, 0xff, 0x01 };

		/// <summary>
		/// Each thread gets its own buffer, created on first use with room for 5120 bytes, so
		/// ToBytes calls running on different threads never share a list.
		/// </summary>
		[ThreadStatic]
		private static ProtoOutput _shared;
		private static ProtoOutput Shared {
			get {
				if(_shared == null) {
					_shared = new ProtoOutput(5120);
				}
				return _shared;
			}
		}
		
		/// <summary>
		/// Prepare clears first, so a previous call that threw between Prepare and Clean leaves no
		/// bytes behind. GetBytes copies the list into a new array, which stays valid after Clean
		/// empties the shared buffer.
		/// </summary>
		public static byte[] ToBytes(ProtoItem obj) {
			Shared.Prepare();
			obj.Write(Shared);
			byte[] lBytes = Shared.GetBytes();
			Shared.Clean();
			return lBytes;
		}
		public static void ToStream(ProtoItem obj, Stream stream) {
			byte[] lBytes = ToBytes(obj);
			stream.Write(lBytes, 0, lBytes.Length); 
		}
		
		private static readonly UTF8Encoding encoding = new UTF8Encoding();
		private List<byte> ioBuffer;
		
		public ProtoOutput(int estimateSize = 128) {
			ioBuffer = new List<byte>(estimateSize);
		}
		public void Prepare() {
			ioBuffer.Clear();
		}
		public void Clean() {
			ioBuffer.Clear();
		}
		public byte[] GetBytes() {
			return ioBuffer.ToArray();
		}
		
		/// <summary>
		/// Null and empty lists write nothing, not even the tag. The block length is summed through
		/// SizeCalculator before any value is written, because the length prefix has to come before
		/// the values.
		/// </summary>
		public void WritePacked(uint field, IList<int> value) {
			if (value == null) return;
			int l;
			if ((l = value.Count) == 0) return;
			WriteVarUint((field << 3) | ((uint)WireType.String));
			uint lDataSize = 0;
			for (int i = 0; i < l; i++) {
				lDataSize += SizeCalculator.ComputeRawVarint32Size(value[i]);
			}
			WriteVarUint(lDataSize);
			for (int i = 0; i < l; i++) {
				int v = value[i];
				// Negative values take the ten-byte sign-extended form; casting them to uint would
				// instead write a five-byte varint of a different 64-bit value.
				if (v >= 0)
					WriteVarUint((uint)v);
				else
					WriteNegativeVarInt(v);
			}
		}
		/// <summary>
		/// The Varint wire type is 0, so the tag is just the shifted field number: field 3 gives
		/// 24, the single byte 0x18.
		/// </summary>
		public void Write(uint field, int value) {
			WriteVarUint((field << 3));
			if (value < 0)
				WriteNegativeVarInt(value);
			else
				WriteVarUint((uint)value);
		}
		/// <summary>
		/// Repeated values without packing: each element gets its own tag, and a null or empty
		/// array emits nothing.
		/// </summary>
		public void Write(uint field, int[] value) {
			if (value == null || value.Length == 0) return;
			for (int i = 0, l = value.Length; i < l; i++)
				Write(field, value[i]);
		}
		/// <summary>
		/// Zigzag keeps small negatives short: -1 becomes 1 and is written as the single byte 0x01
		/// rather than ten bytes.
		/// </summary>
		public void WriteZ(uint field, int value) {
			WriteVarUint((field << 3));
			WriteVarUint(Zig(value));
		}
		public void WriteZ(uint field, int[] value) {
			if (value == null || value.Length == 0) return;
			for (int i = 0, l = value.Length; i < l; i++)
				WriteZ(field, value[i]);
		}
		public void Write(uint field, uint value) {
			WriteVarUint((field << 3));
			WriteVarUint(value);
		}
		public void Write(uint field, uint[] value) {
			if (value == null || value.Length == 0) return;
			for (int i = 0, l = value.Length; i < l; i++)
				Write(field, value[i]);
		}
		public void WritePacked(uint field, IList<uint> value) {
			if (value == null) return;
			int l;
			if ((l = value.Count) == 0) return;
			WriteVarUint((field << 3) | ((uint)WireType.String));
			uint lDataSize = 0;
			for (int i = 0; i < l; i++) {
				lDataSize += SizeCalculator.ComputeRawVarint32Size(value[i]);
			}
			WriteVarUint(lDataSize);
			for (int i = 0; i < l; i++) {
				WriteVarUint(value[i]);
			}
		}
		public void Write(uint field, long value) {
			WriteVarUint((field << 3));
			if (value < 0)
				WriteNegativeVarLong(value);
			else
				WriteVarUlong((ulong)value);
		}
		public void Write(uint field, long[] value) {
			if (value == null || value.Length == 0) return;
			for (int i = 0, l = value.Length; i < l; i++)
				Write(field, value[i]);
		}
		public void WritePacked(uint field, IList<long> value) {
			if (value == null) return;
			int l;
			if ((l = value.Count) == 0) return;
			WriteVarUint((field << 3) | ((uint)WireType.String));
			uint lDataSize = 0;
			for (int i = 0; i < l; i++) {
				lDataSize += SizeCalculator.ComputeRawVarint64Size(value[i]);
			}
			WriteVarUint(lDataSize);
			for (int i = 0; i < l; i++) {
				long v = value[i];
				if (v >= 0)
					WriteVarUlong((ulong)v);
				else
					WriteNegativeVarLong(v);
			}
		}
		
		public void WriteZ(uint field, long value) {
			WriteVarUint((field << 3));
			WriteVarUlong(Zig(value));
		}
		public void WriteZ(uint field, long[] value) {
			if (value == null || value.Length == 0) return;
			for (int i = 0, l = value.Length; i < l; i++)
				WriteZ(field, value[i]);
		}
		
		/// <summary>
		/// Sizes are computed on the zigzagged values, the same ones written below, so the length
		/// prefix matches the bytes that follow it.
		/// </summary>
		public void WritePackedZ(uint field, IList<long> value) {
			if (value == null) return;
			int l;
			if ((l = value.Count) == 0) return;
			WriteVarUint((field << 3) | ((uint)WireType.String));
			uint lDataSize = 0;
			for (int i = 0; i < l; i++) {
				lDataSize += SizeCalculator.ComputeRawVarint64Size(Zig(value[i]));
			}
			WriteVarUint(lDataSize);
			for (int i = 0; i < l; i++) {
				WriteVarUlong(Zig(value[i]));
			}
		}
		public void WritePackedZ(uint field, IList<int> value) {
			if (value == null) return;
			int l;
			if ((l = value.Count) == 0) return;
			WriteVarUint((field << 3) | ((uint)WireType.String));
			uint lDataSize = 0;
			for (int i = 0; i < l; i++) {
				lDataSize += SizeCalculator.ComputeRawVarint32Size(Zig(value[i]));
			}
			WriteVarUint(lDataSize);
			for (int i = 0; i < l; i++) {
				WriteVarUint(Zig(value[i]));
			}
		}
		
		public void Write(uint field, ulong value) {
			WriteVarUint((field << 3));
			WriteVarUlong(value);
		}
		public void Write(uint field, ulong[] value) {
			if (value == null || value.Length == 0) return;
			for (int i = 0, l = value.Length; i < l; i++)
				Write(field, value[i]);
		}
		public void WritePacked(uint field, IList<ulong> value) {
			if (value == null) return;
			int l;
			if ((l = value.Count) == 0) return;
			WriteVarUint((field << 3) | ((uint)WireType.String));
			uint lDataSize = 0;
			for (int i = 0; i < l; i++) {
				lDataSize += SizeCalculator.ComputeRawVarint64Size(value[i]);
			}
			WriteVarUint(lDataSize);
			for (int i = 0; i < l; i++) {
				WriteVarUlong(value[i]);
			}
		}
		
		public void Write(uint field, float value) {
			WriteVarUint((field << 3) | ((uint)WireType.Fixed32));
			// The BitConverter round trip uses the machine's byte order both ways, so the float's
			// bit pattern reaches WriteInt32 unchanged, and WriteInt32 then emits it low byte
			// first.
			WriteInt32(BitConverter.ToInt32(BitConverter.GetBytes(value), 0));
		}
		public void Write(uint field, float[] value) {
			if (value == null || value.Length == 0) return;
			for (int i = 0, l = value.Length; i < l; i++)
				Write(field, value[i]);
		}
		public void WritePacked(uint field, IList<float> value) {
			if (value == null) return;
			int l;
			if ((l = value.Count) == 0) return;
			WriteVarUint((field << 3) | ((uint)WireType.String));
			// Every Fixed32 value takes four bytes, so three floats give a length prefix of 12
			// without a sizing pass.
			uint lDataSize = (uint)(4 * l);
			WriteVarUint(lDataSize);
			for (int i = 0; i < l; i++) {
				WriteInt32(BitConverter.ToInt32(BitConverter.GetBytes(value[i]), 0));
			}
		}
		
		public void Write(uint field, double value) {
			WriteVarUint((field << 3) | ((uint)WireType.Fixed64));
			WriteInt64(BitConverter.ToInt64(BitConverter.GetBytes(value), 0));
		}
		public void Write(uint field, double[] value) {
			if (value == null || value.Length == 0) return;
			for (int i = 0, l = value.Length; i < l; i++)
				Write(field, value[i]);
		}
		public void WritePacked(uint field, IList<double> value) {
			if (value == null) return;
			int l;
			if ((l = value.Count) == 0) return;
			WriteVarUint((field << 3) | ((uint)WireType.String));
			uint lDataSize = (uint)(8 * l);
			WriteVarUint(lDataSize);
			for (int i = 0; i < l; i++) {
				WriteInt64(BitConverter.ToInt64(BitConverter.GetBytes(value[i]), 0));
			}
		}
		
		public void Write(uint field, string value) {
			WriteVarUint((field << 3) | ((uint)WireType.String));
			
			// Null and empty strings both produce the tag followed by length 0, so a reader sees
			// an empty string in either case.
			if (value == null || value.Length == 0) {
				WriteVarUint(0);
				return;
			}
			var data = encoding.GetBytes(value);
			// The prefix is the UTF-8 byte count, not the character count: "é" is one char but two
			// bytes.
			WriteVarUint((uint)data.Length);
			ioBuffer.AddRange(data);
		}
		public void Write(uint field, string[] value) {
			if (value == null || value.Length == 0) return;
			String v;
			for (int i = 0, l = value.Length; i < l; i++) {
				// Null elements are skipped, whereas a single null passed to Write(uint, string)
				// is still written as an empty string.
				if ((v = value[i]) == null) continue;
				Write(field, v);
			}
		}
		public void WritePacked(uint field, IList<string> value) {
			if (value == null) return;
			int l;
			if ((l = value.Count) == 0) return;
			WriteVarUint((field << 3) | ((uint)WireType.String));
			// The block length is only known once every string is encoded, so the start position
			// is remembered and the length varint is inserted there afterwards.
			int lDataPos = ioBuffer.Count;

			for (int i = 0; i < l; i++) {
				var data = encoding.GetBytes(value[i]);
				WriteVarUint((uint)data.Length);
				ioBuffer.AddRange(data);
			}
			
			InsertVarUint((uint)(ioBuffer.Count - lDataPos), lDataPos);
		}
		public void Write(uint field, byte[] value) {
			// A null array writes nothing, not even the tag, while an empty array writes the tag
			// and length 0.
			if (value == null)
				return;
			
			WriteVarUint((field << 3) | ((uint)WireType.String));
			
			WriteVarUint((uint)value.Length);
			ioBuffer.AddRange(value);
		}
		
		public void Write(uint field, bool value) {
			WriteVarUint((field << 3) | ((uint)WireType.Varint));
			// The byte 0 or 1 is already a complete single-byte varint.
			ioBuffer.Add(value ? (byte)1 : (byte)0);
		}
		public void Write(uint field, bool[] value) {
			if (value == null || value.Length == 0) return;
			for (int i = 0, l = value.Length; i < l; i++)
				Write(field, value[i]);
		}
		public void WritePacked(uint field, IList<bool> value) {
			if (value == null) return;
			int l;
			if ((l = value.Count) == 0) return;

			WriteVarUint((field << 3) | ((uint)WireType.String));
			// Each bool takes exactly one byte, so the element count is also the block length.
			WriteVarUint((uint)l);
			
			for (int i = 0; i < l; i++) {
				ioBuffer.Add(value[i] ? (byte)1 : (byte)0);
			}
		}
		
		/// <summary>
		/// WritePacked&lt;T&gt; passes writeTag false so elements carry no tag of their own; each
		/// still gets its length prefix.
		/// </summary>
		public void Write(uint field, ProtoItem value, bool writeTag = true) {
			if(writeTag)
				WriteVarUint((field << 3) | ((uint)WireType.String));
			
			if(value != null) {
				int l = ioBuffer.Count;
				value.Write(this);
				// The nested body is written first, and its byte length is then inserted just
				// before it. For example, a 200-byte body gets the prefix 0xC8 0x01.
				InsertVarUint((uint)(ioBuffer.Count - l), l);
			} else {
				// A null message is written as length 0, the same bytes as an empty message.
				WriteVarUint(0);
			}
		}
		public void Write(uint field, ProtoItem[] value){
			if (value == null || value.Length == 0) return;
			for (int i = 0, l = value.Length; i < l; i++)
				Write(field, value[i], true);
		}
		/// <summary>
		/// Inside the block, each element is a length-prefixed message without a tag. The outer
		/// length inserted afterwards covers all of those prefixes and bodies.
		/// </summary>
		public void WritePacked<T>(uint field, IList<T> value) where T : ProtoItem {
			if (value == null) return;
			int l;
			if ((l = value.Count) == 0) return;
			
			WriteVarUint((field << 3) | ((uint)WireType.String));
			int lDataPos = ioBuffer.Count;
			
			for (int i = 0; i < l; i++) {
				Write(field, value[i], false);
			}
			
			InsertVarUint((uint)(ioBuffer.Count - lDataPos), lDataPos);
		}
		
		/// <summary>
		/// Inserts the varint at index, shifting everything after it; index advances so the low
		/// group lands first. Each Insert moves the whole tail of the list, so the cost grows with
		/// the number of bytes already written after index.
		/// </summary>
		private void InsertVarUint(uint value, int index) {
			while (true) {
				ioBuffer.Insert(index, (byte)((value & 127) | 128));
				index++;
				value >>= 7;
				if(value == 0) {
					break;
				}
			}
			// index has moved one past the last inserted byte, so index - 1 is that byte; clearing
			// its high bit ends the varint.
			ioBuffer[index - 1] &= 127;
		}
		/// <summary>
		/// Emits seven bits per byte, low group first, each with the continuation bit set, then
		/// clears that bit on the final byte. For example, 300 becomes 0xAC 0x02, and 0 becomes the
		/// single byte 0x00 because the loop always runs at least once.
		/// </summary>
		private void WriteVarUint(uint value) {
			while (true) {
				ioBuffer.Add((byte)((value & 127) | 128));
				value >>= 7;
				if(value == 0) {
					break;
				}
			}
			ioBuffer[ioBuffer.Count - 1] &= 127;
		}
		/// <summary>
		/// Arithmetic right shifts carry the sign bits into each byte. For example, -1 gives five
		/// 0xFF bytes followed by the suffix, ten bytes in all.
		/// </summary>
		private void WriteNegativeVarInt(int value) {
			ioBuffer.Add((byte)(value | 128));
			ioBuffer.Add((byte)((value >> 7) | 128));
			ioBuffer.Add((byte)((value >> 14) | 128));
			ioBuffer.Add((byte)((value >> 21) | 128));
			ioBuffer.Add((byte)((value >> 28) | 128));
			ioBuffer.AddRange(NEGATIVE_VAR_INT_SUFFIX);
		}
		private void WriteVarUlong(ulong value) {
			while (true) {
				ioBuffer.Add((byte)((value & 127L) | 128L));
				value >>= 7;
				if(value == 0) {
					break;
				}
			}
			ioBuffer[ioBuffer.Count - 1] &= 127;
		}
		/// <summary>
		/// A negative long has bit 63 set, so after nine groups of seven bits the tenth byte is
		/// 0x01, and the encoding is always ten bytes.
		/// </summary>
		private void WriteNegativeVarLong(long value) {
			ioBuffer.Add((byte)(value | 128));
			ioBuffer.Add((byte)((value >> 7) | 128));
			ioBuffer.Add((byte)((value >> 14) | 128));
			ioBuffer.Add((byte)((value >> 21) | 128));
			ioBuffer.Add((byte)((value >> 28) | 128));
			ioBuffer.Add((byte)((value >> 35) | 128));
			ioBuffer.Add((byte)((value >> 42) | 128));
			ioBuffer.Add((byte)((value >> 49) | 128));
			ioBuffer.Add((byte)((value >> 56) | 128));
			ioBuffer.Add((byte)1);
		}
		/// <summary>
		/// Low byte first, whatever the machine's byte order.
		/// </summary>
		private void WriteInt32(int value) {
			ioBuffer.Add((byte)value);
			ioBuffer.Add((byte)(value >> 8));
			ioBuffer.Add((byte)(value >> 16));
			ioBuffer.Add((byte)(value >> 24));
		}
		private void WriteInt64(long value) {
			ioBuffer.Add((byte)value);
			ioBuffer.Add((byte)(value >> 8));
			ioBuffer.Add((byte)(value >> 16));
			ioBuffer.Add((byte)(value >> 24));
			ioBuffer.Add((byte)(value >> 32));
			ioBuffer.Add((byte)(value >> 40));
			ioBuffer.Add((byte)(value >> 48));
			ioBuffer.Add((byte)(value >> 56));
		}
		
		/// <summary>
		/// Zigzag maps signed to unsigned so small magnitudes stay small: 0 to 0, -1 to 1, 1 to 2,
		/// -2 to 3. value &gt;&gt; 31 is all ones for negatives, which flips the shifted bits.
		/// </summary>
		private static uint Zig(int value) {
			return (uint)((value << 1) ^ (value >> 31));
		}
		private static ulong Zig(long value) {
			return (ulong)((value << 1) ^ (value >> 63));
		}
		/// <summary>
		/// The cast truncates toward zero: 1.5 seconds writes 1500 and 0.9 milliseconds writes 0.
		/// The result is written as a plain long varint, so negative spans take ten bytes.
		/// </summary>
		public void Write(uint field, TimeSpan duration) {
			Write(field, (long)duration.TotalMilliseconds);
		}
	}
}
