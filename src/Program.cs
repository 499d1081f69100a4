namespace HS_Home_Budget
{
    using System;

    /// <summary>
    /// Starts the program: prepares the local store before anything else runs.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            CreateDB.CreateSQLite();
        }
    }
}
