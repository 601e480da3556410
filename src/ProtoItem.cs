/*
 * Base type for messages that are written through ProtoOutput and read back through ProtoInput.
 * Subclasses supply Write and ReadKey. The byte, stream and copy helpers here only forward to the
 * static methods of those two classes.
 */
using System;
using System.IO;

namespace valvivex{
	public abstract class ProtoItem {
		protected abstract void ReadKey(int field, ProtoInput input);
		public abstract void Write(ProtoOutput output);
		
		/// <summary>
		/// Passes each header to ReadKey and stops when ReadFieldHeader returns 0, so ReadKey has
		/// to consume the field's value before the loop reads the next header.
		/// </summary>
		public virtual void Read(ProtoInput input) {
			while (true) {
				int lHeader = input.ReadFieldHeader();
				if(lHeader == 0) return;
				ReadKey(lHeader, input);
			}
		}
		
		[Obsolete("Use the ToBytes without parameters")]
		public byte[] ToBytes(int estimatedSize) {
			return ToBytes();
		}
		public byte[] ToBytes() {
			return ProtoOutput.ToBytes(this);
		}
		[Obsolete("Use the ToStream with only one parameter")]
		public void ToStream(Stream stream, int estimatedSize) {
			ToStream(stream);
		}
		public void ToStream(Stream stream) {
			ProtoOutput.ToStream(this, stream);
		}
		
		public static T FromBytes<T> (byte[] bytes, ValvivexRoot root = null) where T : ProtoItem {
			return ProtoInput.FromBytes<T>(bytes, root);
		}
		public static ProtoItem FromBytes(byte[] bytes, Type type, ValvivexRoot root = null) {
			return ProtoInput.FromBytes(bytes, type, root);
		}
		public static T FromStream<T>(Stream stream, ValvivexRoot root = null) where T : ProtoItem {
			return ProtoInput.FromStream<T>(stream, root);
		}
		
		/// <summary>
		/// Serializes this item and reads it back as its runtime type. No root is passed, so
		/// FromBytes gets its null default.
		/// </summary>
		public virtual ProtoItem DeepCopy () {
			return ProtoItem.FromBytes(ToBytes(), GetType());
		}
	}
}
