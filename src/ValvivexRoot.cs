/*
 * Holds one database per exact runtime type. Register keeps an existing entry unless replacing is
 * allowed, and GetDatabase throws NoTableException when nothing is stored under T.
 */
using System;
using System.Collections.Generic;

namespace valvivex {
	public class ValvivexRoot {
		private readonly Dictionary<Type, ValvivexDatabase> _databases = new Dictionary<Type, ValvivexDatabase>();
		
		public void Register(ValvivexDatabase db, bool canReplaceDupDb) {
			Type lType = db.GetType();
			if (_databases.ContainsKey(lType) && !canReplaceDupDb)
				return;
			_databases[lType] = db;
		}
		public T GetDatabase<T>() where T : ValvivexDatabase {
			ValvivexDatabase lDb;
			if (!_databases.TryGetValue(typeof(T), out lDb))
				throw new NoTableException("No database of type " + typeof(T).FullName);
			return (T)lDb;
		}
	}
}
