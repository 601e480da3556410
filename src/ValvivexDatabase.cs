/*
 * Database item that starts with its own new ValvivexRoot and can register with, and move to,
 * another root.
 */
using System;

namespace valvivex {
	public abstract class ValvivexDatabase : ValvivexItem {
		public ValvivexDatabase() :
		base(new ValvivexRoot()) {
		}
		/// <summary>
		/// A null root is ignored. The root first registers this item with the caller's replace
		/// flag, and SetRoot runs only if the root differs; SetRoot then registers it again with
		/// replace set to false.
		/// </summary>
		public void RegisterToRoot(ValvivexRoot root, bool canReplaceDupDb = true) {
			if(root == null)
				return;
			root.Register(this, canReplaceDupDb);
			if(_root != root)
				SetRoot(root);
		}
		public override ValvivexItem SetRoot(ValvivexRoot root) {
			// A null root is ignored and the current root is kept.
			if (root != null) {
				base.SetRoot(root);
				root.Register(this, false);
			}
			return this;
		}
		
		public virtual String GetVersion() {
			return null;
		}
		public virtual void SetVersion(String ver){}
	}
}
