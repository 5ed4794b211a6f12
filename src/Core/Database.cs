using System;
using System.IO;
using System.Linq;
using SQLite;

namespace SeiMobile.Core
{
	/// <summary>The app's local SQLite database; it keeps one LocalData record.</summary>
	public class Database : SQLiteConnection
	{
		public static string DatabaseFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SeiMobile.db3");

		public Database(string path) : base(path)
		{
			CreateTable<LocalData>();
		}

		public LocalData GetLocalData() => Table<LocalData>().FirstOrDefault();

		public void SaveLocalData(LocalData localData) => Insert(localData);
	}

	/// <summary>The filer's login and the document being filled.</summary>
	public class LocalData
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
		public string CurrentDocumentId { get; set; }
	}
}
