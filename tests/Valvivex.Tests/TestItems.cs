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
		protected override void ReadKey(int _k, ProtoInput _input) {
			switch (_k) {
				case 1: X = _input.ReadInt32(); break;
				case 2: Y = _input.ReadInt32(); break;
				default: _input.SkipField(); break;
			}
		}
	}
	
	public class SampleDb : ValvivexDatabase {
		public string Name;
		public ValvivexRoot Root { get { return _root; } }
		
		public override void Write(ProtoOutput output) {
			output.Write(1, Name);
		}
		protected override void ReadKey(int _k, ProtoInput _input) {
			if (_k == 1) Name = _input.ReadString();
			else _input.SkipField();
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
		
		public override void Write(ProtoOutput output) {
			output.Write(1, Int);
			output.Write(2, UInt);
			output.Write(3, Long);
			output.Write(4, ULong);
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
			output.Write(15, Ints.ToArray());
			output.WriteZ(16, ZLongs.ToArray());
			output.Write(17, Texts.ToArray());
			output.Write(18, Points.ToArray());
			output.WritePacked(19, PackedInts);
			output.WritePacked(20, PackedUInts);
			output.WritePacked(21, PackedLongs);
			output.WritePacked(22, PackedULongs);
			output.WritePackedZ(23, PackedZInts);
			output.WritePackedZ(24, PackedZLongs);
			output.WritePacked(25, PackedFloats);
			output.WritePacked(26, PackedDoubles);
			output.WritePacked(27, PackedBools);
			output.WritePacked(28, PackedTexts);
			output.WritePacked(29, PackedPoints);
		}
		protected override void ReadKey(int _k, ProtoInput _input) {
			switch (_k) {
				case 1: Int = _input.ReadInt32(); break;
				case 2: UInt = _input.ReadUInt32(); break;
				case 3: Long = _input.ReadInt64(); break;
				case 4: ULong = _input.ReadUInt64(); break;
				case 5: ZInt = _input.ReadZInt32(); break;
				case 6: ZLong = _input.ReadZInt64(); break;
				case 7: Float = _input.ReadFloat(); break;
				case 8: Double = _input.ReadDouble(); break;
				case 9: Bool = _input.ReadBool(); break;
				case 10: Text = _input.ReadString(); break;
				case 11: Data = _input.ReadBytes(); break;
				case 12: Span = _input.ReadTimeSpan(); break;
				case 13: Nested = _input.ReadItem<Point>(); break;
				case 14: Db = _input.ReadItem<SampleDb>(); break;
				case 15: Ints.Add(_input.ReadInt32()); break;
				case 16: ZLongs.Add(_input.ReadZInt64()); break;
				case 17: Texts.Add(_input.ReadString()); break;
				case 18: Points.Add(_input.ReadItem<Point>()); break;
				case 19: PackedInts = _input.ReadPacked(_input.ReadInt32); break;
				case 20: PackedUInts = _input.ReadPacked(_input.ReadUInt32); break;
				case 21: PackedLongs = _input.ReadPacked(_input.ReadInt64); break;
				case 22: PackedULongs = _input.ReadPacked(_input.ReadUInt64); break;
				case 23: PackedZInts = _input.ReadPacked(_input.ReadZInt32); break;
				case 24: PackedZLongs = _input.ReadPacked(_input.ReadZInt64); break;
				case 25: PackedFloats = _input.ReadPacked(_input.ReadFloat); break;
				case 26: PackedDoubles = _input.ReadPacked(_input.ReadDouble); break;
				case 27: PackedBools = _input.ReadPacked(_input.ReadBool); break;
				case 28: PackedTexts = _input.ReadPacked(_input.ReadString); break;
				case 29: PackedPoints = _input.ReadPacked(_input.ReadItem<Point>); break;
				default: _input.SkipField(); break;
			}
		}
	}
}
