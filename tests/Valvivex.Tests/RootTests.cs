/*
 * Checks how databases land in a root: a new one in its own root, one added through
 * RegisterToRoot, and ones found during decoding with a root given, nested ones included.
 */
using Xunit;

namespace valvivex.Tests {
	public class RootTests {
		[Fact]
		public void NewDatabaseIsFoundInItsOwnRoot() {
			SampleDb lDb = new SampleDb();
			Assert.Same(lDb, lDb.Root.GetDatabase<SampleDb>());
		}
		
		[Fact]
		public void RegisterToRootReplacesOnlyWhenAllowed() {
			ValvivexRoot lRoot = new ValvivexRoot();
			SampleDb lFirst = new SampleDb();
			SampleDb lSecond = new SampleDb();
			lFirst.RegisterToRoot(lRoot);
			// With false, the first database stays in place.
			lSecond.RegisterToRoot(lRoot, false);
			Assert.Same(lFirst, lRoot.GetDatabase<SampleDb>());
			lSecond.RegisterToRoot(lRoot);
			Assert.Same(lSecond, lRoot.GetDatabase<SampleDb>());
		}
		
		[Fact]
		public void EmptyRootThrowsNoTableException() {
			Assert.Throws<NoTableException>(() => new ValvivexRoot().GetDatabase<SampleDb>());
		}
		
		[Fact]
		public void DecodingWithRootRegistersDatabases() {
			ValvivexRoot lRoot = new ValvivexRoot();
			SampleDb lDb = ProtoItem.FromBytes<SampleDb>(new SampleDb { Name = "top" }.ToBytes(), lRoot);
			Assert.Same(lDb, lRoot.GetDatabase<SampleDb>());
			Assert.Equal("top", lDb.Name);
			
			ValvivexRoot lOther = new ValvivexRoot();
			Sample lSample = ProtoItem.FromBytes<Sample>(ProtoTests.Full().ToBytes(), lOther);
			// The Db inside Sample was read as a nested item and was still registered in the root.
			Assert.Same(lSample.Db, lOther.GetDatabase<SampleDb>());
		}
	}
}
