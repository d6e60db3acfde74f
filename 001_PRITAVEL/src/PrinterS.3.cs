using System;
using System.Diagnostics.Contracts;
using System.IO.Ports;
using System.Management;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using static PRITAVEL.Program;
using static System.Net.Mime.MediaTypeNames;

namespace PRITAVEL
{
    internal partial class PrinterS
    {
        private string GetJurnal_KrajFiskalnogRacunaLinija(dynamic req)
        {
            var invoiceType = req.invoiceType.ToString().ToLower();
            // transactionType is read but never used to pick the closing line.
            var transactionType = req.transactionType.ToString().ToLower();
            // Invoice type may arrive as a numeric code or a name, so both forms of normal and
            // advance are accepted; ToLower makes the name match case-insensitive.
            if (invoiceType.Equals("0") || invoiceType.Equals("4") || invoiceType.Equals("normal") || invoiceType.Equals("advance"))
            {
                return FillToEnd("КРАЈ ФИСКАЛНОГ РАЧУНА", '=');
            }
            return FillToEnd("ОВО НИЈЕ ФИСКАЛНИ РАЧУН", '=');
        }
    }
}
