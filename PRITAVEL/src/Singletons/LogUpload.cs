/*
 * Carries a machine_id with its log lines, which Json.NET serializes together into one JSON
 * object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace PRITAVEL.Singletons
{
    internal class LogUpload
    {
        public String machine_id = "";
        public List<LogLine> lines = new List<LogLine>();

        public string ToJsonObjectString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
