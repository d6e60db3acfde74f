// Stand-in for the LPFR/VSDC fiscal API, used for running and testing the ESIR off the real hosts:
// the tax table, and the signing of an invoice request (tax items, counters, numbers, journal).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace FiscalApi
{
    internal sealed class Fiscalizer
    {
        // Seller data of the stand-in (a real processor takes it from its secure element).
        public const string Tin = "123456789";
        public const string BusinessName = "PRIMER DOO";
        public const string LocationName = "Primer prodavnica";
        public const string Address = "Primerska 17B";
        public const string District = "Kruševac";

        private sealed class Category
        {
            public string Name;
            public int Type;     // 0 tax on net, 2 amount per quantity
            public int OrderId;
            public (string Label, decimal Rate)[] Rates;
        }

        private const int GroupId = 6;
        private const string ValidFrom = "2024-01-01T00:00:00.000+01:00";

        private static readonly Category[] Categories =
        {
            new Category { Name = "ECAL", Type = 0, OrderId = 1, Rates = new[] { ("Ђ", 20m), ("Е", 10m) } },
            new Category { Name = "N-TAX", Type = 0, OrderId = 2, Rates = new[] { ("А", 0m) } },
            new Category { Name = "PBL", Type = 2, OrderId = 3, Rates = new[] { ("Г", 0m) } },
        };

        private static readonly Dictionary<string, string> LatinLabels = new Dictionary<string, string>
        {
            ["Đ"] = "Ђ", ["DJ"] = "Ђ", ["E"] = "Е", ["A"] = "А", ["G"] = "Г",
        };

        private static readonly string[] InvoiceTypes = { "Normal", "Proforma", "Copy", "Training", "Advance" };
        private static readonly string[] TransactionTypes = { "Sale", "Refund" };
        private static readonly string[] InvoiceLetters = { "П", "Р", "К", "О", "А" };
        private static readonly string[] TransactionLetters = { "П", "Р" };
        private static readonly string[] InvoiceTitles = { "ПРОМЕТ", "ПРЕДРАЧУН", "КОПИЈА", "ОБУКА", "АВАНС" };
        private static readonly string[] TransactionTitles = { "ПРОДАЈА", "РЕФУНДАЦИЈА" };
        private static readonly string[] PaymentTypes = { "Other", "Cash", "Card", "Check", "WireTransfer", "Voucher", "MobileMoney" };
        private static readonly string[] PaymentNames =
            { "Друго безготовинско плаћање", "Готовина", "Платна картица", "Чек", "Пренос на рачун", "Ваучер", "Инстант плаћање" };

        private const int Width = 40;
        private readonly int port;
        private readonly Dictionary<string, int> typeCounters = new Dictionary<string, int>();
        /// <summary>
        /// The counters live in memory only and start at 0 with every process, so receipts count
        /// from 1 again after each start. A real processor keeps its counters from one run to the
        /// next.
        /// </summary>
        private int totalCounter;

        public Fiscalizer(string role, int port)
        {
            this.port = port;
            // Here these ids come from a hash of role and port, so they change with the port. A
            // real processor takes them from its secure element.
            RequestedBy = Id("requestedBy", role, port);
            SignedBy = Id("signedBy", role, port);
        }

        public string RequestedBy { get; }
        public string SignedBy { get; }
        public string LastInvoiceNumber { get; private set; } = "";

        public static string Now() => DateTimeOffset.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzz", CultureInfo.InvariantCulture);

        public static JObject CurrentTaxRates() => new JObject
        {
            ["validFrom"] = ValidFrom,
            ["groupId"] = GroupId,
            ["taxCategories"] = new JArray(Categories.Select(c => new JObject
            {
                ["name"] = c.Name,
                ["categoryType"] = c.Type,
                ["orderId"] = c.OrderId,
                ["taxRates"] = new JArray(c.Rates.Select(r => new JObject { ["label"] = r.Label, ["rate"] = r.Rate })),
            })),
        };

        /// <summary>
        /// Signs one invoice request: returns the reply, or null with the reason in error. Counters
        /// move only for invoices that pass every check.
        /// </summary>
        public JObject Fiscalize(JObject invoice, string body, out string error)
        {
            error = null;
            int invoiceType = ParseCode(invoice["invoiceType"], InvoiceTypes);
            int transactionType = ParseCode(invoice["transactionType"], TransactionTypes);
            if (invoiceType < 0 || transactionType < 0)
                return Fail("invoiceType or transactionType is missing or unknown", out error);
            if ((invoiceType == 2 || transactionType == 1) && string.IsNullOrEmpty((string)invoice["referentDocumentNumber"]))
                return Fail("referentDocumentNumber is required for a copy or a refund", out error);
            if (!(invoice["items"] is JArray items) || items.Count == 0 || items.Any(i => !(i is JObject)))
                return Fail("items are missing", out error);
            var payments = invoice["payment"] as JArray ?? new JArray();
            if (payments.Any(p => !(p is JObject) || p["amount"] == null || ParseCode(p["paymentType"], PaymentTypes) < 0))
                return Fail("every payment needs an amount and a known paymentType", out error);
            payments.Sum(p => (decimal)p["amount"]); // a bad amount fails here, before the counters move

            // Tax per label, in the order the labels first appear.
            var taxes = new List<(string Label, Category Category, decimal Rate, decimal Amount)>();
            decimal total = 0;
            foreach (JToken item in items)
            {
                if (string.IsNullOrEmpty((string)item["name"]) || item["quantity"] == null || item["unitPrice"] == null)
                    return Fail("every item needs name, quantity and unitPrice", out error);
                decimal quantity = (decimal)item["quantity"];
                decimal gross = item["totalAmount"] != null ? (decimal)item["totalAmount"] : quantity * (decimal)item["unitPrice"];
                var labels = new List<(string Label, Category Category, decimal Rate)>();
                foreach (JToken token in item["labels"] as JArray ?? new JArray())
                {
                    var found = Find((string)token);
                    if (found.Category == null)
                        return Fail($"unknown tax label '{token}'", out error);
                    labels.Add(found);
                }
                if (labels.Count == 0)
                    return Fail($"item '{item["name"]}' has no tax label", out error);

                // Fixed amounts come off the gross first; the percentages then share what is left.
                decimal fixedTax = labels.Where(l => l.Category.Type == 2).Sum(l => l.Rate * quantity);
                decimal percentages = labels.Where(l => l.Category.Type != 2).Sum(l => l.Rate);
                foreach (var l in labels)
                {
                    decimal amount = l.Category.Type == 2 ? l.Rate * quantity : (gross - fixedTax) * l.Rate / (100 + percentages);
                    int i = taxes.FindIndex(t => t.Label == l.Label);
                    if (i < 0)
                        taxes.Add((l.Label, l.Category, l.Rate, amount));
                    else
                        taxes[i] = (l.Label, l.Category, l.Rate, taxes[i].Amount + amount);
                }
                total += gross;
            }

            totalCounter++;
            string pair = invoiceType + "/" + transactionType;
            typeCounters.TryGetValue(pair, out int typeCounter);
            typeCounters[pair] = ++typeCounter;

            string extension = InvoiceLetters[invoiceType] + TransactionLetters[transactionType];
            string invoiceNumber = $"{RequestedBy}-{SignedBy}-{totalCounter}";
            string sdcDateTime = Now();
            total = Math.Round(total, 4, MidpointRounding.AwayFromZero);
            string verification = Base64($"{invoiceNumber};{totalCounter};{total.ToString(CultureInfo.InvariantCulture)};{sdcDateTime}");
            var taxItems = new JArray(taxes.Select(t => new JObject
            {
                ["label"] = t.Label,
                ["categoryName"] = t.Category.Name,
                ["categoryType"] = t.Category.Type,
                ["rate"] = t.Rate,
                ["amount"] = Math.Round(t.Amount, 4, MidpointRounding.AwayFromZero),
            }));
            LastInvoiceNumber = invoiceNumber;

            var reply = new JObject
            {
                ["requestedBy"] = RequestedBy,
                ["signedBy"] = SignedBy,
                ["sdcDateTime"] = sdcDateTime,
                ["invoiceCounter"] = $"{typeCounter}/{totalCounter}{extension}",
                ["invoiceCounterExtension"] = extension,
                ["invoiceNumber"] = invoiceNumber,
                ["taxItems"] = taxItems,
                ["verificationUrl"] = $"http://localhost:{port}/v/?vl=" + Uri.EscapeDataString(verification),
                ["messages"] = "Успешно",
                ["signature"] = Base64(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(body + invoiceNumber))),
                ["totalCounter"] = totalCounter,
                ["transactionTypeCounter"] = typeCounter,
                ["totalAmount"] = total,
                ["taxGroupRevision"] = GroupId,
                ["businessName"] = BusinessName,
                ["tin"] = Tin,
                ["locationName"] = LocationName,
                ["address"] = Address,
                ["district"] = District,
            };
            reply["journal"] = Journal(invoice, reply, invoiceType, transactionType);
            return reply;
        }

        private static string Journal(JObject invoice, JObject reply, int invoiceType, int transactionType)
        {
            bool fiscal = invoiceType == 0 || invoiceType == 4;
            Func<decimal, string> signed = v => (transactionType == 1 && v != 0 ? "-" : "") + Amount(v);
            var sb = new StringBuilder();
            sb.AppendLine(Center(fiscal ? " ФИСКАЛНИ РАЧУН " : " ОВО НИЈЕ ФИСКАЛНИ РАЧУН ", '='));
            foreach (string key in new[] { "tin", "businessName", "locationName", "address", "district" })
                sb.AppendLine((string)reply[key]);
            sb.AppendLine(Line("Касир:", (string)invoice["cashier"]));
            if (invoice["buyerId"] != null)
                sb.AppendLine(Line("ИД купца:", (string)invoice["buyerId"]));
            if (invoice["invoiceNumber"] != null)
                sb.AppendLine(Line("ЕСИР број:", (string)invoice["invoiceNumber"]));
            if (invoice["referentDocumentNumber"] != null)
                sb.AppendLine(Line("Реф. број:", (string)invoice["referentDocumentNumber"]));
            sb.AppendLine(Center($" {InvoiceTitles[invoiceType]} {TransactionTitles[transactionType]} ", '-'));
            sb.AppendLine("Артикли");
            sb.AppendLine(new string('=', Width));
            foreach (JToken item in invoice["items"])
            {
                string labels = string.Join(",", (item["labels"] as JArray ?? new JArray()).Select(l => (string)l));
                decimal quantity = (decimal)item["quantity"];
                decimal gross = item["totalAmount"] != null ? (decimal)item["totalAmount"] : quantity * (decimal)item["unitPrice"];
                sb.AppendLine($"{item["name"]} ({labels})");
                sb.AppendLine(Line($"{Amount((decimal)item["unitPrice"])} x {quantity.ToString("0.###", CultureInfo.InvariantCulture)}", signed(gross)));
            }
            sb.AppendLine(new string('-', Width));
            sb.AppendLine(Line(transactionType == 1 ? "Укупан износ рефундације:" : "Укупан износ:", signed((decimal)reply["totalAmount"])));
            foreach (JToken payment in invoice["payment"] as JArray ?? new JArray())
            {
                string name = PaymentNames[ParseCode(payment["paymentType"], PaymentTypes)];
                sb.AppendLine(Line(name + ":", Amount((decimal)payment["amount"])));
            }
            sb.AppendLine(new string('=', Width));
            sb.AppendLine("Ознака  Име      Стопа        Порез");
            decimal taxTotal = 0;
            foreach (JToken tax in reply["taxItems"])
            {
                taxTotal += (decimal)tax["amount"];
                string left = $"{tax["label"],-7} {tax["categoryName"],-8} {((decimal)tax["rate"]).ToString("0.00", CultureInfo.InvariantCulture)}%";
                sb.AppendLine(Line(left, signed((decimal)tax["amount"])));
            }
            sb.AppendLine(new string('-', Width));
            sb.AppendLine(Line("Укупан износ пореза:", signed(taxTotal)));
            sb.AppendLine(new string('=', Width));
            sb.AppendLine(Line("ПФР време:", DateTimeOffset.Parse((string)reply["sdcDateTime"], CultureInfo.InvariantCulture).ToString("dd.MM.yyyy. HH:mm:ss")));
            sb.AppendLine(Line("ПФР број рачуна:", (string)reply["invoiceNumber"]));
            sb.AppendLine(Line("Бројач рачуна:", (string)reply["invoiceCounter"]));
            sb.AppendLine(new string('=', Width));
            sb.Append(Center(fiscal ? " КРАЈ ФИСКАЛНОГ РАЧУНА " : " ОВО НИЈЕ ФИСКАЛНИ РАЧУН ", '='));
            return sb.ToString();
        }

        private static (string Label, Category Category, decimal Rate) Find(string label)
        {
            string wanted = (label ?? "").Trim().ToUpperInvariant();
            if (LatinLabels.TryGetValue(wanted, out string cyrillic))
                wanted = cyrillic;
            foreach (Category c in Categories)
                foreach (var r in c.Rates)
                    if (r.Label == wanted)
                        return (r.Label, c, r.Rate);
            return (null, null, 0);
        }

        // Accepts a name ("Sale") or a numeric code (0 or "0"); -1 when neither matches.
        private static int ParseCode(JToken token, string[] names)
        {
            string text = ((string)token ?? "").Trim();
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int code))
                return code >= 0 && code < names.Length ? code : -1;
            return Array.FindIndex(names, n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase));
        }

        private static JObject Fail(string reason, out string error)
        {
            error = reason;
            return null;
        }

        // An 8-character uppercase id, fixed for a role and port.
        private static string Id(string what, string role, int port)
        {
            byte[] hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes($"{what}:{role}:{port}"));
            return BitConverter.ToString(hash, 0, 4).Replace("-", "");
        }

        private static string Base64(string text) => Base64(Encoding.UTF8.GetBytes(text));

        private static string Base64(byte[] bytes) => Convert.ToBase64String(bytes);

        // Serbian number format: 1.234,56
        private static string Amount(decimal value) =>
            value.ToString("#,##0.00", CultureInfo.InvariantCulture).Replace(',', ' ').Replace('.', ',').Replace(' ', '.');

        private static string Line(string left, string right) =>
            left + new string(' ', Math.Max(1, Width - left.Length - (right ?? "").Length)) + right;

        private static string Center(string text, char fill)
        {
            int missing = Math.Max(0, Width - text.Length);
            return new string(fill, missing / 2) + text + new string(fill, missing - missing / 2);
        }
    }
}
