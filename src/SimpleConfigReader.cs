using System.Collections;
using UnityEngine;

namespace Selberia
{
	/// <summary>
	/// Reads a JSON object of settings from a file beside the page (for example config.json.txt).
	/// Until the file has arrived, and when it cannot be read, every key reads as its default.
	/// </summary>
	public class SimpleConfigReader
	{
		public Data data { get; private set; }

		private Coroutine loading;

		public SimpleConfigReader(string file)
		{
			data = new Data(null);
			loading = Coroutines.Run(Load(file));
		}

		public Coroutine WaitForData()
		{
			return loading;
		}

		private IEnumerator Load(string file)
		{
			WWW www = new WWW(file);
			yield return www;

			if (!string.IsNullOrEmpty(www.error)) {
				Debug.LogError(string.Format("[CONFIG] Unable to read '{0}':\n{1}", file, www.error));
				yield break;
			}

			data = new Data(JSON.JsonDecode(www.text) as Hashtable);
		}

		public class Data
		{
			private Hashtable table;

			public Data(Hashtable table)
			{
				this.table = table ?? new Hashtable();
			}

			public T Read<T>(string key, T defaultValue)
			{
				return table.ContainsKey(key) ? (T)table[key] : defaultValue;
			}
		}
	}
}
