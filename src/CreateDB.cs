/*
 * Creates a local SQLite database file under the user's roaming application data folder, or reads
 * the schema version from it if it already holds data. On first run CreateSQLite builds the
 * Settings, Connections, Queries and DB_Version tables, seeds Queries with seven named sample
 * statements and stores version 1. The static path fields feed ConnectionString, which is built
 * once when the type is first used. That string sets which file is opened and with what password,
 * for this method and for any other code that uses it. Errors from either branch end in a message
 * box instead of reaching the caller.
 */
namespace HS_Home_Budget
{
    using System;
    using System.Data;
    using System.Data.SQLite;
    using System.IO;
    using System.Windows;

    class CreateDB
    {
        /// <summary>
        /// Starts at 1 and changes only in the read branch; if DB_Version has no rows it stays 1,
        /// and with several rows the last one read wins.
        /// </summary>
        private static int DB_Version = 1;
        public static string DBFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\HSSQLD";
        /// <summary>
        /// Static initializers run once, in textual order, so assigning DBFolder later does not
        /// move Location, FullPath or ConnectionString.
        /// </summary>
        readonly static string Location = DBFolder;
        readonly static string FileName = "HSSQLData.db";
        public static string FullPath = Path.Combine(Location, FileName);

        public static string DB_Password = "YOUR_DB_PASSWORD";
        /// <summary>
        /// Traced through Format, the result is "Data Source = " + FullPath + ";Password=" +
        /// DB_Password + ";;Version=3;". It is fixed at type initialization, so a later change to
        /// DB_Password does not reach it.
        /// </summary>
        public static string ConnectionString = string.Format("Data Source = {0};Version=3;", FullPath + ";Password=" + DB_Password + ";");
        /// <summary>
        /// A missing or empty file means creating, any other file reading. The tables and rows are
        /// made in one transaction, so a first run that fails partway leaves an empty file, which
        /// the next run creates again.
        /// </summary>
        public static void CreateSQLite()
        {
            // The try covers both branches, including creating the folder.
            try
            {
                // SQLite cannot create a file in a folder that does not exist, so the folder must
                // be in place before the connection opens.
                if (!Directory.Exists(Location))
                { Directory.CreateDirectory(Location); }
                // Short-circuit evaluation means FileInfo is built only when the file exists.
                if (!File.Exists(FullPath) || new FileInfo(FullPath).Length == 0)
                {
                    using (var cnn = new SQLiteConnection(ConnectionString))
                    {
                        // Opening a path with no file creates an empty database there.
                        cnn.Open();
                        // SQLite runs every statement on a connection inside that connection's
                        // open transaction, so the commands below need no Transaction property.
                        // Disposing the connection without Commit undoes them all.
                        SQLiteTransaction tr = cnn.BeginTransaction();
                        string strCreateTable = "CREATE TABLE Settings (" +
                             "ID INTEGER PRIMARY KEY AUTOINCREMENT, Set1 TEXT);";
                        using (SQLiteCommand cmd = new SQLiteCommand(strCreateTable, cnn))
                        {
                            cmd.ExecuteNonQuery();
                        }
                        string strCreateConectionsTable = "CREATE TABLE Connections (" +
                             "ID INTEGER PRIMARY KEY AUTOINCREMENT, IP_Address TEXT, Catalog TEXT, UserName TEXT, Password TEXT);";
                        using (SQLiteCommand cmd = new SQLiteCommand(strCreateConectionsTable, cnn))
                        {
                            cmd.ExecuteNonQuery();
                        }
                        // Tip is left null in every seeded row.
                        string strCreateQueriesTable = "CREATE TABLE Queries (ID INTEGER PRIMARY KEY AUTOINCREMENT, QueryName TEXT, QueryText TEXT, Tip TEXT);";
                        using (SQLiteCommand cmd = new SQLiteCommand(strCreateQueriesTable, cnn))
                        {
                            cmd.ExecuteNonQuery();
                        }
                        //0
                        string strCreateQueriesTable0 = "INSERT INTO Queries (QueryName,QueryText) VALUES (@QueryName,@QueryText)";
                        // Each insert binds the name and the statement text as parameter values,
                        // so their quotes need no escaping and the stored SQL is never run here.
                        // On the fresh table AUTOINCREMENT gives the seven rows IDs 1 to 7 in this
                        // order.
                        using (SQLiteCommand cmd = new SQLiteCommand(strCreateQueriesTable0, cnn))
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@QueryName", "Create Database"));
                            cmd.Parameters.Add(new SQLiteParameter("@QueryText", "CREATE DATABASE testDB;"));
                            cmd.ExecuteNonQuery();
                        }
                        //1
                        string strCreateQueriesTable1 = "INSERT INTO Queries (QueryName,QueryText) VALUES (@QueryName,@QueryText)";
                        using (SQLiteCommand cmd = new SQLiteCommand(strCreateQueriesTable1, cnn))
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@QueryName", "Drop Database"));
                            cmd.Parameters.Add(new SQLiteParameter("@QueryText", "DROP DATABASE testDB;"));
                            cmd.ExecuteNonQuery();
                        }
                        //2
                        string strCreateQueriesTable2 = "INSERT INTO Queries (QueryName,QueryText) VALUES (@QueryName,@QueryText)";
                        using (SQLiteCommand cmd = new SQLiteCommand(strCreateQueriesTable2, cnn))
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@QueryName", "Backup Database"));
                            cmd.Parameters.Add(new SQLiteParameter("@QueryText", "BACKUP DATABASE testDB TO DISK = 'Path';"));
                            cmd.ExecuteNonQuery();
                        }
                        //3
                        string strCreateQueriesTable3 = "INSERT INTO Queries (QueryName,QueryText) VALUES (@QueryName,@QueryText)";
                        using (SQLiteCommand cmd = new SQLiteCommand(strCreateQueriesTable3, cnn))
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@QueryName", "Create Table"));
                            cmd.Parameters.Add(new SQLiteParameter("@QueryText", "CREATE TABLE Persons (PersonID int, LastName varchar(255));"));
                            cmd.ExecuteNonQuery();
                        }
                        //4
                        string strCreateQueriesTable4 = "INSERT INTO Queries (QueryName,QueryText) VALUES (@QueryName,@QueryText)";
                        using (SQLiteCommand cmd = new SQLiteCommand(strCreateQueriesTable4, cnn))
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@QueryName", "Drop Table"));
                            cmd.Parameters.Add(new SQLiteParameter("@QueryText", "DROP TABLE Persons;"));
                            cmd.ExecuteNonQuery();
                        }
                        //5
                        string strCreateQueriesTable5 = "INSERT INTO Queries (QueryName,QueryText) VALUES (@QueryName,@QueryText)";
                        using (SQLiteCommand cmd = new SQLiteCommand(strCreateQueriesTable5, cnn))
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@QueryName", "Alter Table"));
                            cmd.Parameters.Add(new SQLiteParameter("@QueryText", "ALTER TABLE Customers ADD Email varchar(255);"));
                            cmd.ExecuteNonQuery();
                        }
                        //6
                        string strCreateQueriesTable6 = "INSERT INTO Queries (QueryName,QueryText) VALUES (@QueryName,@QueryText)";
                        using (SQLiteCommand cmd = new SQLiteCommand(strCreateQueriesTable6, cnn))
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@QueryName", "Create Index"));
                            cmd.Parameters.Add(new SQLiteParameter("@QueryText", "CREATE INDEX idx_lastname ON Persons (LastName);"));
                            cmd.ExecuteNonQuery();
                        }
                        // Created after the seed rows, in the same transaction as they are.
                        string strCreateQueriesTableVersion = "CREATE TABLE DB_Version (" +
                             "ID INTEGER PRIMARY KEY AUTOINCREMENT, DBVersion INTEGER);";
                        using (SQLiteCommand cmd = new SQLiteCommand(strCreateQueriesTableVersion, cnn))
                        {
                            cmd.ExecuteNonQuery();
                        }
                        string strCreateQueriesTableVersion0 = "INSERT INTO DB_Version (DBVersion) VALUES (@DBVersion)";
                        using (SQLiteCommand cmd = new SQLiteCommand(strCreateQueriesTableVersion0, cnn))
                        {
                            // This passes the text "1". The column's INTEGER affinity stores it as
                            // the integer 1, which the read branch turns back into an int with
                            // Convert.ToInt32.
                            cmd.Parameters.Add(new SQLiteParameter("@DBVersion", "1"));
                            cmd.ExecuteNonQuery();
                        }
                        tr.Commit();
                        // The password in ConnectionString already writes the tables encrypted. This
                        // sets the key only once they are in, since it writes the file at once.
                        // Later opens must pass the same password through ConnectionString.
                        cnn.ChangePassword(DB_Password);
                    }
                }
                else
                {
                    // This branch only reads the version. It makes no schema changes and does not
                    // compare the value with anything.
                    using (var conn = new SQLiteConnection(ConnectionString))
                    {
                        conn.Open();
                        // There is no WHERE or ORDER BY, so every row comes back, in the order
                        // SQLite returns them.
                        string stm = "Select DBVersion from DB_Version";
                        using (var cmd = new SQLiteCommand(stm))
                        {
                            using (SQLiteDataAdapter da = new SQLiteDataAdapter())
                            {
                                cmd.Connection = conn;
                                da.SelectCommand = cmd;
                                using (DataTable dt = new DataTable())
                                {
                                    // The connection is already open, so Fill leaves it open. If
                                    // the file has no DB_Version table, or cannot be read with
                                    // this password, Fill throws and the catch below handles it.
                                    da.Fill(dt);
                                    foreach (DataRow row in dt.Rows)
                                    {
                                        // A null DBVersion arrives as DBNull, and Convert.ToInt32
                                        // throws InvalidCastException on it, which the catch also
                                        // handles.
                                        DB_Version = Convert.ToInt32(row["DBVersion"]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message text is shown and the method then returns normally, so the
                // caller cannot tell that it failed. DB_Version keeps whatever value it had.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
