/*
 * Holds a label and two floats, stopa and promet, all set together by the constructor.
 */
namespace PRITAVEL.Singletons
{
    class Porez
    {
        public string name_label;
        public float stopa;
        public float promet;
        public Porez(string name_label, float stopa, float promet)
        {
            this.name_label = name_label;
            this.stopa = stopa;
            this.promet = promet;
        }
    }
}
