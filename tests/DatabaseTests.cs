/*
 * Checks that Database writes records to its file, and that reading, lookup by ID, removal and
 * clearing all survive closing and reopening the file.
 */
using System;
using System.IO;
using Neurotec.Biometrics.VeriFingerDemo;
using Xunit;

namespace Neurotec.Tests
{
	/// <summary>
	/// Each test works on a file holding "a" {1}, "a" {2, 2}, "b" {3}, written and closed before.
	/// </summary>
	public class DatabaseTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own temporary file,
		/// which GetTempFileName has already created empty.
		/// </summary>
		private readonly string fileName = Path.GetTempFileName();

		public DatabaseTests()
		{
			using (Database database = new Database(fileName))
			{
				database.Records.Add("a", new byte[] { 1 });
				database.Records.Add("a", new byte[] { 2, 2 });
				database.Records.Add("b", new byte[] { 3 });
			}
		}

		public void Dispose()
		{
			File.Delete(fileName);
		}

		[Fact]
		public void RecordsAreReadBack()
		{
			using (Database database = new Database(fileName))
			{
				Assert.Equal(3, database.Records.Count);
				Assert.Equal("a", database.Records[1].ID);
				Assert.Equal(new byte[] { 2, 2 }, database.Records[1].Template);
				// Lookup by ID returns the first record holding that ID, the very object at index
				// 0, and returns null for an unknown ID.
				Assert.Same(database.Records[0], database.Records["a"]);
				Assert.Equal(new byte[] { 3 }, database.Records["b"].Template);
				Assert.Null(database.Records["c"]);
			}
		}

		[Fact]
		public void RemoveIsKept()
		{
			using (Database database = new Database(fileName))
			{
				// Removes only the first "a" record; after reopening, the second one is the one
				// found by that ID.
				database.Records.Remove(database.Records["a"]);
			}
			using (Database database = new Database(fileName))
			{
				Assert.Equal(2, database.Records.Count);
				Assert.Equal(new byte[] { 2, 2 }, database.Records["a"].Template);
			}
		}

		[Fact]
		public void ClearIsKept()
		{
			using (Database database = new Database(fileName))
			{
				database.Records.Clear();
			}
			using (Database database = new Database(fileName))
			{
				Assert.Equal(0, database.Records.Count);
			}
		}
	}
}
