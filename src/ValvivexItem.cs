/*
 * A ProtoItem carrying a ValvivexRoot, given at construction or changed later by SetRoot.
 */
using System;

namespace valvivex {
	public abstract class ValvivexItem : ProtoItem {
		protected ValvivexRoot _root;
		
		public ValvivexItem(ValvivexRoot root) {
			SetRoot(root);
		}
		public virtual ValvivexItem SetRoot(ValvivexRoot root) {
			_root = root;
			return this;
		}
	}
}
