// Stands in for the NCMB mobile backend: saved objects are kept in this process, per class name, and a query finds every one of its class.
using System;
using System.Collections.Generic;

namespace NCMB
{
	public class NCMBObject
	{
		private static readonly Dictionary<string, List<NCMBObject>> store = new Dictionary<string, List<NCMBObject>>();

		private readonly string className;
		private readonly Dictionary<string, object> fields = new Dictionary<string, object>();
		private NCMBObject saved;

		public NCMBObject(string class_name)
		{
			className = class_name;
		}

		public object this[string key]
		{
			get { return fields[key]; }
			set { fields[key] = value; }
		}

		//! 今の値を保存する (二度目からは同じ保存先を更新する); 済んだら callback に結果を渡す
		public void SaveAsync(Action<NCMBException> callback = null)
		{
			if (saved == null)
			{
				saved = new NCMBObject(className);
				Find(className).Add(saved);
			}
			saved.fields.Clear();
			foreach (var pair in fields)
			{
				saved.fields[pair.Key] = pair.Value;
			}
			if (callback != null)
			{
				callback(null);
			}
		}

		internal static List<NCMBObject> Find(string class_name)
		{
			if (!store.ContainsKey(class_name))
			{
				store[class_name] = new List<NCMBObject>();
			}
			return store[class_name];
		}
	}

	public class NCMBQuery<T> where T : NCMBObject
	{
		private readonly string className;

		public NCMBQuery(string class_name)
		{
			className = class_name;
		}

		public void FindAsync(Action<List<T>, NCMBException> callback)
		{
			var found = new List<T>();
			foreach (var obj in NCMBObject.Find(className))
			{
				found.Add((T)obj);
			}
			callback(found, null);
		}
	}

	public class NCMBException : Exception
	{
	}
}
