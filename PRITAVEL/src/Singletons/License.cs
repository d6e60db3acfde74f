/*
 * Holds one machine's licence. The JSON constructor copies licence_id and machine_id, parses
 * valid_until strictly as dd-MM-yyyy (other forms throw) and leaves blocked false. ToJsonString
 * serializes every public field. IsValid needs valid_until after the current local time and
 * blocked false, while IsValidDateOnly checks only the date.
 */
using PRITAVEL.Singletons;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Forms;

namespace PRITAVEL.Singletons
{
    public class License
    {
        public String licence_id = "";
        public String machine_id = "";
        public DateTime valid_until = DateTime.MinValue;
        public bool blocked = false;

        public License()
        {
        }

        public License(dynamic jo)
        {
            licence_id = jo.licence_id;
            machine_id = jo.machine_id;
            valid_until = DateTime.ParseExact(jo.valid_until.ToString(), "dd-MM-yyyy", null);
        }

        public string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        public bool IsValid()
        {
            return valid_until > DateTime.Now && !blocked;
        }

        public bool IsValidDateOnly()
        {
            return valid_until > DateTime.Now;
        }
    }
}
