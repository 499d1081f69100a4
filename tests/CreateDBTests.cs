/*
 * Checks CreateDB.CreateSQLite end to end. A static constructor points the per-user config folder
 * at a new temp directory. Each test then deletes or overwrites the store at CreateDB.FullPath
 * before calling Run, which captures standard-error output. All tests share that one file, which
 * works because xUnit runs one class's tests one after another.
 */
namespace HS_Home_Budget.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.IO;
    using System.Text;
    using Xunit;

    /// <summary>
    /// Runs CreateDB.CreateSQLite() as the program does, against a store under a fresh temp folder.
    /// </summary>
    public class CreateDBTests
    {
        static CreateDBTests()
        {
            // CreateDB reads the ApplicationData folder once, so this must come before its first use.
            string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(home);
            // On Linux and macOS, .NET resolves the ApplicationData folder from XDG_CONFIG_HOME,
            // so the store lands in the temp folder there.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        }

        /// <summary>
        /// Runs CreateSQLite and returns what it showed through MessageBox.
        /// </summary>
        static string Run()
        {
            var shown = new StringWriter();
            TextWriter before = Console.Error;
            // Restored in finally, so a throwing call still leaves Console.Error as it was.
            Console.SetError(shown);
            try { CreateDB.CreateSQLite(); }
            finally { Console.SetError(before); }
            return shown.ToString();
        }

        [Fact]
        public void FirstRunCreatesEncryptedStoreWithSeedRows()
        {
            File.Delete(CreateDB.FullPath);
            Assert.Equal("", Run());

            byte[] head = new byte[16];
            using (var file = File.OpenRead(CreateDB.FullPath)) { file.Read(head, 0, head.Length); }
            // A plain SQLite file starts with this 16-byte header, so a mismatch shows the file
            // was written encrypted.
            Assert.NotEqual("SQLite format 3\0", Encoding.ASCII.GetString(head));

            var names = new List<string>();
            using (var cnn = new SQLiteConnection(CreateDB.ConnectionString))
            {
                cnn.Open();
                using (var cmd = new SQLiteCommand("SELECT QueryName FROM Queries ORDER BY ID", cnn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read()) { names.Add(reader.GetString(0)); }
                }
                using (var cmd = new SQLiteCommand("SELECT DBVersion FROM DB_Version", cnn))
                {
                    // System.Data.SQLite returns integers as Int64, so the expected value must be
                    // 1L; a boxed int 1 would not compare equal.
                    Assert.Equal(1L, cmd.ExecuteScalar());
                }
            }
            Assert.Equal(new[] { "Create Database", "Drop Database", "Backup Database", "Create Table",
                "Drop Table", "Alter Table", "Create Index" }, names);
        }

        [Fact]
        public void LaterRunReadsExistingStoreQuietly()
        {
            File.Delete(CreateDB.FullPath);
            Run();
            // The second call finds the existing file and must report nothing.
            Assert.Equal("", Run());
        }

        [Fact]
        public void FailureIsShownAndNotThrown()
        {
            Directory.CreateDirectory(CreateDB.DBFolder);
            // Replaces any store with plain text so opening it fails; an exception escaping
            // CreateSQLite would fail the test before the assertion.
            File.WriteAllText(CreateDB.FullPath, "This file is no store.");
            Assert.Contains("not a database", Run());
        }
    }
}
