using Newtonsoft.Json;
using PRITAVEL.Data;
using PRITAVEL.VPFR;
using System;
using System.Collections.Generic;

namespace PRITAVEL.Singletons
{
    internal class ProcessInvoiceS
    {
        private static readonly object slock = new object();
        private static ProcessInvoiceS instance = null;

        private ProcessInvoiceS()
        {
        }

        public static ProcessInvoiceS Ins
        {
            get
            {
                // The unlocked check lets later calls skip the lock once the instance exists.
                if (instance == null)
                {
                    lock (slock)
                    {
                        if (instance == null)
                        {
                            // The second null check inside the lock stops two threads that both
                            // passed the first check from each creating an instance.
                            instance = new ProcessInvoiceS();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// The invoice path of /esir/racun/, /esir/artiklTransakcija/ and /vpfr/v1/invoices/,
        /// reached only behind the licence check: the invoice is signed by the LPFR (or by VSDC
        /// when vpfr is set), then its reply is saved under requestId, the receipt is stored and,
        /// when print is 1, printed. Returns false with the processor's text when not signed.
        /// </summary>
        public bool ProcessInvoice(string posRequest, string requestId, bool vpfr, int print, int language, int printRequestId,
            string advanceDateTime, float advancePaid, float advanceTax, List<Artikl> artikli, out string response)
        {
            lock (LocksS.transakcijaLock)
            {
                // Dates stay text, so the request goes on as the POS wrote it.
                dynamic req = JsonConvert.DeserializeObject(posRequest, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                if (req.cashier == null || req.cashier.ToString().Length == 0)
                {
                    req.cashier = DatabaseSQLiteS.Ins.currentCashier;
                    posRequest = JsonConvert.SerializeObject(req);
                }

                bool signed;
                if (vpfr)
                    signed = VSDCApiClientS.Instance.VSDC_Invoices_POST(posRequest, requestId, out response);
                else
                    signed = APIClientS.Ins.lpfr_invoice(posRequest, requestId, out response);
                if (!signed)
                    return false;

                if (requestId.Length > 0)
                    FileS.SaveToJidDir(response, requestId);

                dynamic reply = JsonConvert.DeserializeObject(response);
                // The invoice is already signed here, so a failed insert is logged and the signed
                // reply still goes back to the POS.
                try
                {
                    DatabaseSQLiteS.Ins.InsertRacun(req, reply, requestId, advancePaid, advanceTax);
                }
                catch (Exception e)
                {
                    LoggerS.LogError("Failed to store invoice " + requestId + ": " + e.Message);
                }

                if (print == 1)
                    PrinterS.Ins.PrintReceipt(reply, req, advanceDateTime, language, advancePaid, advanceTax, printRequestId, artikli);

                return true;
            }
        }
    }
}
