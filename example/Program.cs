/*
 * Shows a full round trip. A Player with a nested Player and a packed list is turned into bytes,
 * printed as hex and read back into a new Player. A Scoreboard database is then registered in a
 * fresh root and fetched again by its type.
 */
using System;
using System.Collections.Generic;

namespace valvivex.Example {
	// A caller's message, as a code generator would write it: Write gives each field a number,
	// ReadKey reads the field with that number back.
	public class Player : ProtoItem {
		public int Level;
		public string Name;
		public Player Mentor;
		public List<int> Scores = new List<int>();
		
		public override void Write(ProtoOutput output) {
			output.Write(1, Level);
			output.Write(2, Name);
			output.Write(3, Mentor);
			// Scores goes out as one length-prefixed block of zigzag varints: 3, -1 and 200 become
			// 6, 1 and 400, the last taking two bytes.
			output.WritePackedZ(4, Scores);
		}
		protected override void ReadKey(int field, ProtoInput input) {
			switch (field) {
				case 1: Level = input.ReadInt32(); break;
				case 2: Name = input.ReadString(); break;
				case 3: Mentor = input.ReadItem<Player>(); break;
				case 4: Scores = input.ReadPacked(input.ReadZInt32); break;
				// Unknown field numbers are skipped, so data with extra fields still reads.
				default: input.SkipField(); break;
			}
		}
		public override string ToString() {
			return "Level=" + Level + " Name=" + Name + " Mentor=" + (Mentor == null ? "-" : Mentor.Name)
				+ " Scores=[" + string.Join(",", Scores) + "]";
		}
	}
	
	public class Scoreboard : ValvivexDatabase {
		public string Title;
		
		public override void Write(ProtoOutput output) {
			output.Write(1, Title);
		}
		protected override void ReadKey(int field, ProtoInput input) {
			if (field == 1) Title = input.ReadString();
			else input.SkipField();
		}
	}
	
	public static class Program {
		public static void Main() {
			Player lPlayer = new Player { Level = 150, Name = "Grace", Mentor = new Player { Level = 7, Name = "Ada" }, Scores = { 3, -1, 200 } };
			byte[] lBytes = lPlayer.ToBytes();
			Console.WriteLine("written: " + lPlayer);
			Console.WriteLine("bytes:   " + BitConverter.ToString(lBytes));
			Console.WriteLine("read:    " + ProtoItem.FromBytes<Player>(lBytes));
			
			ValvivexRoot lRoot = new ValvivexRoot();
			new Scoreboard { Title = "Season 1" }.RegisterToRoot(lRoot);
			// GetDatabase finds the Scoreboard by its exact type; without the RegisterToRoot call,
			// lRoot would be empty and this would throw.
			Console.WriteLine("found:   " + lRoot.GetDatabase<Scoreboard>().Title);
		}
	}
}
