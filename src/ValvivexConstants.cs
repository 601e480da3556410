/*
 * Holds shared constants: a polymorphic id key, reserved field numbers and base-class tags, and a
 * 1970 epoch.
 */
using System;

namespace valvivex
{
	public class ValvivexConstants
	{
		public const String PolymorphicIdKey = "_PolymorphicId";
		/// <summary>
		/// No DateTimeKind is passed, so this epoch has Kind Unspecified.
		/// </summary>
		public static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		public static readonly uint ReservedFieldNumberPolymorphicId = 1;
		public static readonly uint ReservedFieldNumberPolymorphicContent = 2;
		public static readonly int ReservedBaseClassTagUnnown = 0;
		public static readonly int ReservedBaseClassTagDefault = 1;
	}
}
