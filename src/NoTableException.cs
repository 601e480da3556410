/*
 * Exception type that only passes its message on to the base Exception.
 */
using System;

namespace valvivex {
	public class NoTableException : Exception {
		public NoTableException(String message) : base(message) { }
	}
}
