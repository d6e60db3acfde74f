/*
 * Error reply holding a numeric code and text, serialized to JSON under its field names.
 */
using Newtonsoft.Json;

namespace PRITAVEL.VPFR
{
    class VSDCErrorResp
    {
        public int r_code;
        public string r_text = "";

        public string ToJsonObjectString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
