/*
 * Decodes protobuf-style wire data from one byte array, using a moving position and an end limit.
 * ReadInto hands an item to its own Read, which pulls headers and values through the methods here,
 * and then gives the item the root if both exist. ReadItem narrows the limit around a nested
 * message so that its headers stop at its own end. The wire type of the last header is kept so
 * SkipField can pass over a field the item does not know.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace valvivex {
	public class ProtoInput {
		private static readonly UTF8Encoding encoding = new UTF8Encoding();
		private readonly byte[] _bytes;
		private readonly ValvivexRoot _root;
		private int _pos;
		private int _limit;
		/// <summary>
		/// Set by ReadFieldHeader and used only by SkipField, so a skip must come right after the
		/// header of the field it skips.
		/// </summary>
		private WireType _wireType = WireType.None;
		
		public ProtoInput(byte[] bytes, ValvivexRoot root = null) {
			_bytes = bytes;
			_root = root;
			_limit = bytes.Length;
		}
		
		public static T FromBytes<T>(byte[] bytes, ValvivexRoot root = null) where T : ProtoItem {
			return (T)FromBytes(bytes, typeof(T), root);
		}
		public static ProtoItem FromBytes(byte[] bytes, Type type, ValvivexRoot root = null) {
			return new ProtoInput(bytes, root).ReadInto((ProtoItem)Activator.CreateInstance(type));
		}
		public static T FromStream<T>(Stream stream, ValvivexRoot root = null) where T : ProtoItem {
			MemoryStream lMemory = new MemoryStream();
			stream.CopyTo(lMemory);
			return FromBytes<T>(lMemory.ToArray(), root);
		}
		
		private T ReadInto<T>(T item) where T : ProtoItem {
			item.Read(this);
			ValvivexItem lItem = item as ValvivexItem;
			if (_root != null && lItem != null)
				lItem.SetRoot(_root);
			return item;
		}
		
		public int ReadFieldHeader() {
			// Reaching the limit yields 0, which no field uses, as the end signal.
			if (_pos >= _limit) return 0;
			ulong lTag = ReadVarUlong();
			// Tag 0x0A, for example, gives field 1 with wire type value 2.
			_wireType = (WireType)(lTag & 7);
			return (int)(lTag >> 3);
		}
		public void SkipField() {
			switch (_wireType) {
				case WireType.Varint:
					ReadVarUlong();
					break;
				case WireType.Fixed64:
					_pos += 8;
					break;
				case WireType.String:
					int lLength = ReadInt32();
					_pos += lLength;
					break;
				case WireType.Fixed32:
					_pos += 4;
					break;
				default:
					throw new NotSupportedException("Cannot skip a field of wire type " + _wireType);
			}
		}
		
		public int ReadInt32() {
			return (int)ReadVarUlong();
		}
		public uint ReadUInt32() {
			return (uint)ReadVarUlong();
		}
		public long ReadInt64() {
			return (long)ReadVarUlong();
		}
		public ulong ReadUInt64() {
			return ReadVarUlong();
		}
		public int ReadZInt32() {
			uint n = ReadUInt32();
			// Zigzag: 3 becomes 1 ^ -1 = -2, and 4 becomes 2.
			return (int)(n >> 1) ^ -(int)(n & 1);
		}
		public long ReadZInt64() {
			ulong n = ReadVarUlong();
			return (long)(n >> 1) ^ -(long)(n & 1);
		}
		public float ReadFloat() {
			// Little-endian: bytes 00 00 C0 3F give 0x3FC00000, which is 1.5.
			int lBits = _bytes[_pos] | (_bytes[_pos + 1] << 8) | (_bytes[_pos + 2] << 16) | (_bytes[_pos + 3] << 24);
			_pos += 4;
			return BitConverter.ToSingle(BitConverter.GetBytes(lBits), 0);
		}
		public double ReadDouble() {
			long lBits = 0;
			for (int i = 7; i >= 0; i--)
				lBits = (lBits << 8) | _bytes[_pos + i];
			_pos += 8;
			return BitConverter.Int64BitsToDouble(lBits);
		}
		public bool ReadBool() {
			return ReadVarUlong() != 0;
		}
		public string ReadString() {
			int lLength = ReadInt32();
			string lValue = encoding.GetString(_bytes, _pos, lLength);
			_pos += lLength;
			return lValue;
		}
		public byte[] ReadBytes() {
			int lLength = ReadInt32();
			byte[] lValue = new byte[lLength];
			Array.Copy(_bytes, _pos, lValue, 0, lLength);
			_pos += lLength;
			return lValue;
		}
		public TimeSpan ReadTimeSpan() {
			return TimeSpan.FromMilliseconds(ReadInt64());
		}
		public T ReadItem<T>() where T : ProtoItem {
			int lLength = ReadInt32();
			int lOuterLimit = _limit;
			// The nested length bounds the child, so its reads end at its last byte; the outer
			// limit is restored afterwards.
			_limit = _pos + lLength;
			T lItem = ReadInto(Activator.CreateInstance<T>());
			_limit = lOuterLimit;
			return lItem;
		}
		public List<T> ReadPacked<T>(Func<T> readOne) {
			int lLength = ReadInt32();
			int lEnd = _pos + lLength;
			List<T> lList = new List<T>();
			// Stops once the declared byte count is used up; the limit is not narrowed here.
			while (_pos < lEnd)
				lList.Add(readOne());
			return lList;
		}
		
		private ulong ReadVarUlong() {
			ulong lValue = 0;
			for (int lShift = 0; ; lShift += 7) {
				byte b = _bytes[_pos++];
				// Seven bits per byte, lowest group first: 96 01 gives 22 + 1*128 = 150.
				lValue |= (ulong)(b & 127) << lShift;
				if ((b & 128) == 0)
					return lValue;
			}
		}
	}
}
