using System;

namespace valvivex {
	public class NoTableException : Exception {
		public NoTableException(String str) : base(str) { }
	}
}
