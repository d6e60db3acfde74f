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
            if (IsFiskalniRacun(req))
            {
                return FillToEnd("КРАЈ ФИСКАЛНОГ РАЧУНА", '=');
            }
            return FillToEnd("ОВО НИЈЕ ФИСКАЛНИ РАЧУН", '=');
        }
    }
}
