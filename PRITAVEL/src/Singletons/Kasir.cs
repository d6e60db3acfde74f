/*
 * Pairs a name string with a float promet, both set by the constructor.
 */
namespace PRITAVEL.Singletons
{
    class Kasir
    {
        public string ime = "";
        public float promet;
        public Kasir(string ime, float promet)
        {
            this.ime = ime;
            this.promet = promet;
        }
    }
}
