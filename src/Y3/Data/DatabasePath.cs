/*
 * Pairs a database path with the master record types it holds; New sets both fields in one call.
 */
using System;

namespace Y3.Data
{
    public class DatabasePath
    {
        public string path;

        public Type[] masterClasses;

        public static DatabasePath New(string paths, params Type[] master)
        {
            var self = new DatabasePath();
            self.path = paths;
            self.masterClasses = master;
            return self;
        }

        public DatabasePath()
        {
        }
    }
}
