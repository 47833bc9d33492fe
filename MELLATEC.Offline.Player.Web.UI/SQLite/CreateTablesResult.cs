using System;
using System.Collections.Generic;

namespace SQLite
{
    /// <summary>
    /// Represents the result of a table creation operation.
    /// </summary>
    public class CreateTablesResult
    {
        /// <summary>
        /// Gets the results of the create operation. The key is the table type
        /// and the value is the number of Database modifications that resulted
        /// </summary>
        public Dictionary<Type, int> Results { get; private set; }

        /// <summary>
        /// Internal, so only this library creates results. The dictionary starts empty.
        /// </summary>
        internal CreateTablesResult()
        {
            Results = new Dictionary<Type, int>();
        }
    }
}
