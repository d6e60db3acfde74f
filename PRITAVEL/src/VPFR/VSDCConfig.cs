/*
 * Settings used by VSDCApiClientS: PFX file name and password, the PAC header and the API URL.
 */
namespace PRITAVEL.VPFR
{
    class VSDCConfig
    {
        public string pfxName = "";
        public string pfxPassword = "";
        public string PAC = "";
        public string vsdcUrl = "";
    }
}
