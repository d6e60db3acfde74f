/*
 * Turns an incoming transaction request into the JSON invoice body and gives other
 * request-handling code its helpers. A lazily created singleton exposes the instance.
 * `GetInvoiceRequestRAW` builds the invoice JSON by string concatenation. It takes each item's
 * name and price from the SQLite database and hands back the matching articles. `sendResponse`
 * writes a reply to an `HttpListener` response. Two parsers pull a request id from the URL path or
 * the headers.
 */
using PRITAVEL.Data;
using PRITAVEL.Singletons;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace PRITAVEL
{
    partial class RestS
    {
        /// <summary>
        /// Lock object that guards only the first creation of `instance`.
        /// </summary>
        private static readonly object slock = new object();

        private static RestS instance = null;

        /// <summary>
        /// Double-checked creation: the outer null test skips the lock once an instance exists. The
        /// inner test, under the lock, stops a second thread that also passed the outer test from
        /// building another instance.
        /// </summary>
        public static RestS Ins
        {
            get 
            {
                if (instance == null)
                {
                    lock (slock)
                    {
                        if (instance == null)
                        {
                            instance = new RestS();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Vraca korisniku/serveru informaciju o statusu
        /// </summary>
        /// <param name="responseString"></param>
        /// <param name="response"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        private byte[] sendResponse (string responseString, HttpListenerResponse response, int status = 200, bool textResp = false)
        {
            // Status and content type are set before anything is written to the body. The stream
            // is closed at the end, which finishes this response, so the method is called once per
            // request. The bytes written are returned to the caller.
            byte[] buffer = null;
            response.StatusCode = status;
            if (textResp)
            {
                response.ContentType = "Application/text";
            }
            else
            {
                response.ContentType = "Application/json";
            }

            buffer = Encoding.UTF8.GetBytes(responseString);
            // `ContentLength64` is the UTF-8 byte count, not the character count, so "č" counts as
            // 2.
            response.ContentLength64 = buffer.Length;
            Stream st = response.OutputStream;
            st.Write(buffer, 0, buffer.Length);
            st.Close();
            
            return buffer;
        }

        /// <summary>
        /// Trenutni resttransakcionalni oblik BRIRIRIO servera.
        /// Metoda parsira JSON primljen od strane BRIRIRIO servera i pretvara ga u ESIR JSON format. Koristi se u slucaju "POST" requesta /v2/invoices metode!
        /// </summary>
        /// <param name="req"></param>
        /// <param name="artikli"></param>
        /// <returns></returns>
        public string GetInvoiceRequestRAW(ArtiklTransactionRequest req, out List<Artikl> artikli)
        {
            // Every optional field is appended with a trailing comma, which works only because
            // "items" always follows. On success, `artikli` holds the database articles in item
            // order.
            StringBuilder sb = new StringBuilder();
            artikli = new List<Artikl>();
            // data struktura
            // {"invoiceType": "Normal", "transactionType": "Sale", "items": [{"name": "Test product", "quantity": 102,"unitPrice": 107.594937, "labels": ["Е"]}], "payment": [{"amount": 10982.685, "paymentType": 6}], "invoiceNumber":"TEST1-TEST1-1/1"}

            sb.Append("{\"invoiceType\": " + jsonStr(req.invoiceType) + ",\"transactionType\": " + jsonStr(req.transactionType) + ",");

            // Adds the issue date only when `includeEsirVreme` accepts the invoice and transaction
            // types.
            if (includeEsirVreme(req.invoiceType, req.transactionType))
                sb.Append("\"dateAndTimeOfIssue\": " + jsonStr(req.advanceDateTime) + ",");

            // Buyer fields are added only for an "orderid" transaction or an "advanceinvoice"
            // invoice, compared case-insensitively. `buyerId` is skipped when null, and the cost
            // center is skipped when it is empty.
            if (req.transactionType.ToLower().Equals("orderid") || req.invoiceType.ToLower().Equals("advanceinvoice"))
            {
                if (req.buyerId != null)
                    sb.Append("\"buyerId\": " + jsonStr(req.buyerId) + ",");
                if (req.buyerCostCenterId.Length > 0)
                    sb.Append("\"buyerCostCenterId\": " + jsonStr(req.buyerCostCenterId) + ",");
            }

            if (req.referentDocumentNumber.Length > 0)
                sb.Append("\"referentDocumentNumber\": " + jsonStr(req.referentDocumentNumber) + ",");

            if (req.referentDocumentDT.Length > 0)
                sb.Append("\"referentDocumentDT\": " + jsonStr(req.referentDocumentDT) + ",");

            // When no advance date is given, adds options with both omit flags set to "0".
            if (req.advanceDateTime.Length <= 0) // ne mozes poslati invoice na ESIR bez QR-a
                sb.Append("\"options\": {\"omitTextualRepresentation\": \"0\", \"omitQRCodeGen\": \"0\"},");

            sb.Append("\"items\": [");

            //dodati artikle
            Artikl tempArt;
            // Commas go between item objects only: none is written after the last one, because of
            // the test `i < Length - 1`.
            for (int i = 0; i < req.items.Length; i++)
            {
                sb.Append("{");

                // The article is looked up by code, name and GTIN. Name and unit price then come
                // from the database row, while quantity and labels come from the request.
                tempArt = DatabaseSQLiteS.Ins.SELECT_Artikl(req.items[i].sifra_robe, req.items[i].naziv_robe, req.items[i].gtin);

                // If any item is not found, the whole result is "" and `artikli` keeps only the
                // articles found before it.
                if (tempArt == null)
                    return "";

                // The `gtin` field is omitted when the database value is null or empty.
                if (tempArt.gtin != null && tempArt.gtin.Length > 0)
                    sb.Append("\"gtin\": " + jsonStr(tempArt.gtin) + ",");
                
                sb.Append("\"name\": " + jsonStr(tempArt.naziv_robe) + "," +
                                    "\"quantity\":" + req.items[i].kolicina.ToString(CultureInfo.InvariantCulture) + "," +
                                      "\"unitPrice\": " + tempArt.prod_cena.ToString(CultureInfo.InvariantCulture) + ",\"labels\": [");

                // Writes the labels as a comma-separated array of JSON strings.
                for (int o = 0; o < req.items[i].tax_labels.Length; o++)
                {
                    sb.Append(jsonStr(req.items[i].tax_labels[o]));

                    if (o < req.items[i].tax_labels.Length - 1)
                        sb.Append(",");
                }

                // totalAmount is the database price times quantity cast to float, e.g. 107.5 * 2 =
                // 215. Numbers are written in the invariant culture, as JSON needs a decimal point
                // whatever the machine's locale, here and in the payment amounts.
                sb.Append("],\"totalAmount\": " + (tempArt.prod_cena * (float)req.items[i].kolicina).ToString(CultureInfo.InvariantCulture) + "}");

                artikli.Add(tempArt);

                if (i < req.items.Length - 1)
                    sb.Append(",");
            }

            sb.Append("],");

            // payment
            sb.Append("\"payment\": [");
            //provjeri sve placene metode plaćanja
            if (req.uplata_ostalo != 0)
                sb.Append("{\"amount\": " + req.uplata_ostalo.ToString(CultureInfo.InvariantCulture) + ",\"paymentType\": 0},");
            // The cash entry is written even when it is zero, so the payment array is never empty.
            // Example: only cash of 100 gives `{"amount": 100,"paymentType": 1},`.
            sb.Append("{\"amount\": " + req.uplata_kes.ToString(CultureInfo.InvariantCulture) + ",\"paymentType\": 1},");
            if (req.uplata_kartica != 0)
                sb.Append("{\"amount\": " + req.uplata_kartica.ToString(CultureInfo.InvariantCulture) + ",\"paymentType\": 2},");
            if (req.uplata_cek != 0)
                sb.Append("{\"amount\": " + req.uplata_cek.ToString(CultureInfo.InvariantCulture) + ",\"paymentType\": 3},");
            if (req.uplata_virman != 0)
                sb.Append("{\"amount\": " + req.uplata_virman.ToString(CultureInfo.InvariantCulture) + ",\"paymentType\": 4},");
            if (req.uplata_vaucer != 0)
                sb.Append("{\"amount\": " + req.uplata_vaucer.ToString(CultureInfo.InvariantCulture) + ",\"paymentType\": 5},");
            if (req.uplata_mobilni_novac != 0)
                sb.Append("{\"amount\": " + req.uplata_mobilni_novac.ToString(CultureInfo.InvariantCulture) + ",\"paymentType\": 6},");

            // Every payment entry ends with a comma, so dropping the last character removes
            // exactly the trailing one before "]".
            sb.Remove(sb.Length - 1, 1);
            sb.Append("],");

            // brojevi racuna    
            sb.Append("\"invoiceNumber\": " + jsonStr(InfoS.Ins.ESIR_BROJ) + ",");

            // `cashier` is the last field, so it has no trailing comma.
            sb.Append("\"cashier\": " + jsonStr(req.cashier));

            // Kraj JSON-a
            sb.Append("}");

            return sb.ToString();
        }

        /// <summary>
        /// Turns any value into a quoted, escaped JSON string. For example, `a"b` becomes `"a\"b"`,
        /// and numbers are quoted too.
        /// </summary>
        private static string jsonStr(object value)
        {
            return JsonConvert.ToString(Convert.ToString(value));
        }

        private bool includeEsirVreme(string invType, string transType)
        {
            // True only for transaction "0" or "sale" together with invoice "4" or "advance",
            // letters compared case-insensitively. So ("Advance","Sale") gives true and
            // ("Normal","Sale") gives false.
            if ((transType.Equals("0") || transType.ToLower().Equals("sale")) && (invType.ToLower().Equals("4") || invType.ToLower().Equals("advance")))
                return true;

            return false;
        }

        /// <summary>
        /// Parsira requestId parametar za request (DELETE + POST). Sluzi da se zna koji proces se izvrsava
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private string parseRequestIDParam(string url)
        {
            // Returns everything after the first "/invoices/", including any query string. For
            // example, "/v2/invoices/abc" gives "abc". It returns "" when the segment is absent.
            int pos = url.IndexOf("/invoices/");
            if (pos == -1)
                return "";
            pos += "/invoices/".Length;

            // Returns "" when nothing follows "/invoices/".
            if (pos >= url.Length)
                return "";

            return url.Substring(pos, url.Length - pos);
        }

        private string getRequestIdFromHeaders(HttpListenerRequest request)
        {
            // The header name is matched case-insensitively, and the first value of the first
            // matching header is returned. The result is "" when no such header exists.
            NameValueCollection nvc = request.Headers;

            string[] allKeys = nvc.AllKeys;
            string src = "";
            string []val;
            for (int i = 0; i < allKeys.Length; i++)
            {
                src = allKeys[i];
                if (src.ToLower().Equals("requestid"))
                {
                    val = nvc.GetValues(allKeys[i]);
                    if (val.Length > 0)
                        return val[0];
                }
            }

            return "";
        }
    }

}
