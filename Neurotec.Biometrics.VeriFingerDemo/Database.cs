using System;
using System.Collections.Generic;
using System.IO;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	/// <summary>
	/// The enrolled records, kept in a binary file of IDs and templates that is rewritten whenever
	/// they change. Several records may share an ID (impressions of one finger).
	/// </summary>
	public class Database : IDisposable
	{
		private FileStream stream;
		private RecordCollection records;

		public Database(string fileName)
		{
			stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
			records = new RecordCollection(this);
			BinaryReader reader = new BinaryReader(stream);
			while (stream.Position < stream.Length)
			{
				string id = reader.ReadString();
				records.list.Add(new Record(id, reader.ReadBytes(reader.ReadInt32())));
			}
		}

		public RecordCollection Records
		{
			get { return records; }
		}

		private void Save()
		{
			stream.SetLength(0);
			BinaryWriter writer = new BinaryWriter(stream);
			foreach (Record record in records.list)
			{
				writer.Write(record.ID);
				writer.Write(record.Template.Length);
				writer.Write(record.Template);
			}
			writer.Flush();
		}

		public void Dispose()
		{
			if (stream != null)
			{
				stream.Dispose();
				stream = null;
			}
		}

		public class RecordCollection : IEnumerable<Record>
		{
			private Database owner;
			internal List<Record> list = new List<Record>();

			internal RecordCollection(Database owner)
			{
				this.owner = owner;
			}

			public int Count
			{
				get { return list.Count; }
			}

			public Record this[int index]
			{
				get { return list[index]; }
			}

			/// <summary>
			/// The first record with the ID, or null when there is none.
			/// </summary>
			public Record this[string id]
			{
				get { return list.Find(record => record.ID == id); }
			}

			public void Add(string id, byte[] template)
			{
				list.Add(new Record(id, template));
				owner.Save();
			}

			public void Remove(Record record)
			{
				list.Remove(record);
				owner.Save();
			}

			public void Clear()
			{
				list.Clear();
				owner.Save();
			}

			/// <summary>
			/// The records in order of how close their G is to the template's.
			/// </summary>
			public IEnumerable<Record> GetEnumerator(byte[] template)
			{
				int g = NFRecord.GetG(template);
				List<Record> sorted = new List<Record>(list);
				sorted.Sort((a, b) => Math.Abs(NFRecord.GetG(a.Template) - g).CompareTo(Math.Abs(NFRecord.GetG(b.Template) - g)));
				return sorted;
			}

			public IEnumerator<Record> GetEnumerator()
			{
				return list.GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}
	}
}
