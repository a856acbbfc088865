/*
 * Holds one saved query setup; Storage keeps its name, query and connection string encrypted, and
 * its date format as plain text.
 */
using System;

namespace syraVo.Tools.SqlQuery2Excel.InternalStorage
{
    [Serializable()]
    public class Project
    {


        public string CboDateFormat { get; set; }


        public string ConnectionString { get; set; }


        public string Name { get; set; }


        public string SqlQuery { get; set; }

    }
}
