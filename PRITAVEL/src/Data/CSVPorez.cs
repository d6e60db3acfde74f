/*
 * Holds one string label and three float values, with no behavior.
 */
namespace PRITAVEL.Data
{
    class CSVPorez
    {
        public string oznaka = "";
        public float stopa;
        public float bruto;
        public float porez;
    }
}
