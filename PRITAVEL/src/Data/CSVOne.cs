/*
 * Holds one float amount and its string label, with no behavior.
 */
namespace PRITAVEL.Data
{
    class CSVOne
    {
        public float iznos;
        public string oznaka = "";
    }
}
