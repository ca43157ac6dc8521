/*
 * Runs fixed queries against the admin schema through SqlInvoker, each returning a DataTable, and
 * checks whether that schema is installed.
 */
using System;
using System.Data;
using DataUtils;

namespace ZAdmin
{
    public static class Installer
    {
        // The site needs installing while any of the schema's tables is missing.
        public static bool NeedInstall()
        {
            DataTable tables = SqlInvoker.ExecuteReader("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name IN ('Articles', 'CustomPages', 'Extenders', 'Logins')", false);
            // COUNT(*) returns one row with one cell. If only Articles and Logins exist, the count
            // is 2, which is below 4, so an install is needed.
            return Convert.ToInt32(tables.Rows[0][0]) < 4;
        }
    }

    public static class CustomPages
    {
        public static DataTable GetPages()
        {
            return SqlInvoker.ExecuteReader("SELECT id, title FROM CustomPages ORDER BY id", false);
        }
    }

    public static class Extenders
    {
        public static DataTable GetExtenders(bool enabledOnly)
        {
            // With enabledOnly set, only rows where enabled = 1 are returned; ordering by id
            // applies either way.
            return SqlInvoker.ExecuteReader("SELECT id, name FROM Extenders" + (enabledOnly ? " WHERE enabled = 1" : string.Empty) + " ORDER BY id", false);
        }
    }
}
