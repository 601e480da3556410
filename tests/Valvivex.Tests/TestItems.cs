using System;
using System.Collections.Generic;
using valvivex;

namespace valvivex.Tests {
	// What a code generator would write for a caller's messages.
	public class Point : ProtoItem {
		public int X;
		public int Y;
		
		public override void Write(ProtoOutput output) {
			output.Write(1, X);
			output.Write(2, Y);
		}
		protected override void ReadKey(int field, ProtoInput input) {
			switch (field) {
				// Plain varints, so negative values take ten bytes on the wire.
				case 1: X = input.ReadInt32(); break;
				case 2: Y = input.ReadInt32(); break;
				default: input.SkipField(); break;
			}
		}
	}
	
	public class SampleDb : ValvivexDatabase {
		public string Name;
		/// <summary>
		/// Lets tests see which root the database holds.
		/// </summary>
		public ValvivexRoot Root { get { return _root; } }
		
		public override void Write(ProtoOutput output) {
			output.Write(1, Name);
		}
		protected override void ReadKey(int field, ProtoInput input) {
			if (field == 1) Name = input.ReadString();
			else input.SkipField();
		}
	}
	
	public class Sample : ProtoItem {
		public int Int;
		public uint UInt;
		public long Long;
		public ulong ULong;
		public int ZInt;
		public long ZLong;
		public float Float;
		public double Double;
		public bool Bool;
		public string Text;
		public byte[] Data;
		public TimeSpan Span;
		public Point Nested;
		public SampleDb Db;
		public List<int> Ints = new List<int>();
		public List<long> ZLongs = new List<long>();
		public List<string> Texts = new List<string>();
		public List<Point> Points = new List<Point>();
		public List<int> PackedInts = new List<int>();
		public List<uint> PackedUInts = new List<uint>();
		public List<long> PackedLongs = new List<long>();
		public List<ulong> PackedULongs = new List<ulong>();
		public List<int> PackedZInts = new List<int>();
		public List<long> PackedZLongs = new List<long>();
		public List<float> PackedFloats = new List<float>();
		public List<double> PackedDoubles = new List<double>();
		public List<bool> PackedBools = new List<bool>();
		public List<string> PackedTexts = new List<string>();
		public List<Point> PackedPoints = new List<Point>();
		
		/// <summary>
		/// Field numbers and encodings here must match ReadKey case by case, or values decode
		/// wrongly.
		/// </summary>
		public override void Write(ProtoOutput output) {
			output.Write(1, Int);
			output.Write(2, UInt);
			output.Write(3, Long);
			output.Write(4, ULong);
			// Zigzag writes need ReadZInt32 and ReadZInt64 at fields 5 and 6.
			output.WriteZ(5, ZInt);
			output.WriteZ(6, ZLong);
			output.Write(7, Float);
			output.Write(8, Double);
			output.Write(9, Bool);
			output.Write(10, Text);
			output.Write(11, Data);
			output.Write(12, Span);
			output.Write(13, Nested);
			output.Write(14, Db);
			// Non-packed repeated fields reach the reader one element at a time, and each one is
			// appended.
			output.Write(15, Ints.ToArray());
			output.WriteZ(16, ZLongs.ToArray());
			output.Write(17, Texts.ToArray());
			output.Write(18, Points.ToArray());
			// Packed lists go out as one length-prefixed block per field.
			output.WritePacked(19, PackedInts);
			output.WritePacked(20, PackedUInts);
			output.WritePacked(21, PackedLongs);
			output.WritePacked(22, PackedULongs);
			output.WritePackedZ(23, PackedZInts);
			output.WritePackedZ(24, PackedZLongs);
			output.WritePacked(25, PackedFloats);
			output.WritePacked(26, PackedDoubles);
			output.WritePacked(27, PackedBools);
			// Packed strings and items keep their own length prefix for each element inside the
			// block.
			output.WritePacked(28, PackedTexts);
			output.WritePacked(29, PackedPoints);
		}
		protected override void ReadKey(int field, ProtoInput input) {
			switch (field) {
				case 1: Int = input.ReadInt32(); break;
				case 2: UInt = input.ReadUInt32(); break;
				case 3: Long = input.ReadInt64(); break;
				case 4: ULong = input.ReadUInt64(); break;
				case 5: ZInt = input.ReadZInt32(); break;
				case 6: ZLong = input.ReadZInt64(); break;
				// Nothing checks the wire type here; the field must have been written as a float.
				case 7: Float = input.ReadFloat(); break;
				case 8: Double = input.ReadDouble(); break;
				case 9: Bool = input.ReadBool(); break;
				case 10: Text = input.ReadString(); break;
				case 11: Data = input.ReadBytes(); break;
				// The TimeSpan travels as a count of milliseconds.
				case 12: Span = input.ReadTimeSpan(); break;
				case 13: Nested = input.ReadItem<Point>(); break;
				// When decoding with a root, this nested database gets registered in it.
				case 14: Db = input.ReadItem<SampleDb>(); break;
				// Lists start empty from their initializers, and each occurrence of the field adds
				// one element.
				case 15: Ints.Add(input.ReadInt32()); break;
				case 16: ZLongs.Add(input.ReadZInt64()); break;
				case 17: Texts.Add(input.ReadString()); break;
				case 18: Points.Add(input.ReadItem<Point>()); break;
				// A packed read replaces the whole list, so a repeated block for the same field
				// keeps only the last.
				case 19: PackedInts = input.ReadPacked(input.ReadInt32); break;
				case 20: PackedUInts = input.ReadPacked(input.ReadUInt32); break;
				case 21: PackedLongs = input.ReadPacked(input.ReadInt64); break;
				case 22: PackedULongs = input.ReadPacked(input.ReadUInt64); break;
				case 23: PackedZInts = input.ReadPacked(input.ReadZInt32); break;
				case 24: PackedZLongs = input.ReadPacked(input.ReadZInt64); break;
				case 25: PackedFloats = input.ReadPacked(input.ReadFloat); break;
				case 26: PackedDoubles = input.ReadPacked(input.ReadDouble); break;
				case 27: PackedBools = input.ReadPacked(input.ReadBool); break;
				case 28: PackedTexts = input.ReadPacked(input.ReadString); break;
				// Each Point is read against its own length prefix inside the packed block.
				case 29: PackedPoints = input.ReadPacked(input.ReadItem<Point>); break;
				default: input.SkipField(); break;
			}
		}
	}
}
