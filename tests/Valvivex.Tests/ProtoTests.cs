/*
 * Checks encoding against known bytes, round trips through bytes, streams and deep copies, and the
 * skipping of unknown fields, using a Sample that fills every kind of field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace valvivex.Tests {
	public class ProtoTests {
		/// <summary>
		/// Values sit at edges such as MinValue, MaxValue, negative zero and an empty string, and
		/// the 200-character name needs a two-byte length prefix.
		/// </summary>
		internal static Sample Full() {
			return new Sample {
				Int = -7, UInt = 300, Long = -1L << 40, ULong = ulong.MaxValue, ZInt = -65, ZLong = long.MinValue,
				Float = 1.5f, Double = -2.25, Bool = true, Text = "héllo", Data = new byte[] { 0, 255 },
				Span = TimeSpan.FromMilliseconds(1234), Nested = new Point { X = 1, Y = -1 },
				Db = new SampleDb { Name = new string('d', 200) },
				Ints = { 5, -5 }, ZLongs = { -1, 1L << 50 }, Texts = { "a", "" }, Points = { new Point { X = 2 } },
				PackedInts = { 1, -1, 1 << 20 }, PackedUInts = { 0, uint.MaxValue },
				PackedLongs = { -3, long.MaxValue }, PackedULongs = { 128, ulong.MaxValue },
				PackedZInts = { int.MinValue, 64 }, PackedZLongs = { long.MinValue, -64 },
				PackedFloats = { 0.5f, -3f }, PackedDoubles = { 1e300, -0.0 }, PackedBools = { true, false },
				PackedTexts = { "x", "yz" }, PackedPoints = { new Point { X = 3 }, new Point { Y = -4 } },
			};
		}
		private static string Hex(Action<ProtoOutput> write) {
			ProtoOutput lOutput = new ProtoOutput();
			write(lOutput);
			return BitConverter.ToString(lOutput.GetBytes());
		}
		
		[Fact]
		public void EncodesKnownBytes() {
			// Y is written even at zero, and 150 takes two varint bytes.
			Assert.Equal("08-96-01-10-00", BitConverter.ToString(new Point { X = 150 }.ToBytes()));
			Assert.Equal("08-FF-FF-FF-FF-FF-FF-FF-FF-FF-01", Hex(o => o.Write(1, -1)));
			Assert.Equal("08-03", Hex(o => o.WriteZ(1, -2)));
			// The block length 0x0B is one byte for 1 plus ten bytes for -1.
			Assert.Equal("0A-0B-01-FF-FF-FF-FF-FF-FF-FF-FF-FF-01", Hex(o => o.WritePacked(1, new List<int> { 1, -1 })));
			Assert.Equal("0D-00-00-C0-3F", Hex(o => o.Write(1, 1.5f)));
		}
		
		[Fact]
		public void DecodesEveryKindBack() {
			Sample lSample = Full();
			byte[] lBytes = lSample.ToBytes();
			Sample lRead = ProtoItem.FromBytes<Sample>(lBytes);
			// Equal re-encoded bytes show that every field came back.
			Assert.Equal(lBytes, lRead.ToBytes());
			Assert.Equal(lSample.Text, lRead.Text);
			Assert.Equal(-4, lRead.PackedPoints[1].Y);
		}
		
		[Fact]
		public void DecodesByTypeWithNullNestedAsEmpty() {
			ProtoItem lRead = ProtoItem.FromBytes(new Sample().ToBytes(), typeof(Sample));
			// A null Nested that is written out still reads back as an item, not null.
			Assert.NotNull(Assert.IsType<Sample>(lRead).Nested);
		}
		
		[Fact]
		public void SkipsUnknownFieldsOfEveryWireType() {
			// The Sample bytes come first, so Point must skip its fields of each wire type, and
			// the appended X and Y are the last values read.
			byte[] lBytes = Full().ToBytes().Concat(new Point { X = 3, Y = 4 }.ToBytes()).ToArray();
			Point lPoint = ProtoItem.FromBytes<Point>(lBytes);
			Assert.Equal(3, lPoint.X);
			Assert.Equal(4, lPoint.Y);
		}
		
		[Fact]
		public void RoundTripsThroughStream() {
			MemoryStream lStream = new MemoryStream();
			Full().ToStream(lStream);
			lStream.Position = 0;
			Assert.Equal(Full().ToBytes(), ProtoItem.FromStream<Sample>(lStream).ToBytes());
		}
		
		[Fact]
		public void DeepCopiesIntoSeparateObjects() {
			Sample lSample = Full();
			Sample lCopy = (Sample)lSample.DeepCopy();
			// NotSame proves the nested item was rebuilt, not shared.
			Assert.NotSame(lSample.Nested, lCopy.Nested);
			Assert.Equal(lSample.ToBytes(), lCopy.ToBytes());
		}
	}
}
