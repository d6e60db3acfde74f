/*
 * Describes a transaction request as plain public fields: header strings, a language code, advance
 * amounts, an array of line items and seven float payment amounts. Json.NET serializes the whole
 * request, including the nested items, into one JSON string.
 */
using Newtonsoft.Json;

namespace PRITAVEL.Data
{
    class Item
    {
        public string sifra_robe = "";
        public string naziv_robe = "";
        public string gtin = "";
        /// <summary>
        /// The decimal type keeps item quantities exact, unlike the float amount fields.
        /// </summary>
        public decimal kolicina;
        public string[] tax_labels;
    }

    class ArtiklTransactionRequest
    {
        public int print;

        public string invoiceType = "";
        public string transactionType = "";

        public string buyerId = "";
        public string buyerCostCenterId = "";
        public string cashier = "";

        public string referentDocumentNumber = "";
        public string referentDocumentDT = "";

        public int language;

        public string advanceDateTime = "";

        public float advancePaid;
        public float advanceTax;

        public Item[] items;

        public float uplata_kes;
        public float uplata_cek;
        public float uplata_kartica;
        public float uplata_virman;
        public float uplata_vaucer;
        public float uplata_mobilni_novac;
        public float uplata_ostalo;

        public string ToJsonString() { return JsonConvert.SerializeObject(this); }
    }
}
