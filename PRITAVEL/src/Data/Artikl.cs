/*
 * Holds one article record as public fields and turns the whole object into a JSON string through
 * Json.NET.
 */
using Newtonsoft.Json;

namespace PRITAVEL.Data
{
    class Artikl
    {
        public string gtin = "";
        public string sifra_robe = "";
        public string naziv_robe = "";
        public string jed_mere = "";
        public float prod_cena;

        public string ToJsonString() { return JsonConvert.SerializeObject(this); }
    }
}
