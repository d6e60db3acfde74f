/*
 * Builds the journal's closing line, choosing its text by whether IsFiskalniRacun treats the
 * request as a fiscal receipt.
 */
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
            // Any request that is not a fiscal receipt ends with a notice saying so instead.
            return FillToEnd("ОВО НИЈЕ ФИСКАЛНИ РАЧУН", '=');
        }
    }
}
