/*
 * Writes the item lines of a receipt into a StringBuilder and sums their totals into ukupnaCena.
 * Each line holds the item name with its upper-cased labels in parentheses, then the quantity,
 * unit price and line total in fixed columns built with FR and FL. Long names are split by
 * SingleLineStringToMultilineNoSpaceList. Any field too wide for its column moves the next field
 * onto a new, indented line.
 */
using System.Collections.Generic;
using System.Text;
using PRITAVEL.Data;
using PRITAVEL.Singletons;

namespace PRITAVEL
{
   partial class PrinterS
    {
        public void AppendArtikl(StringBuilder sb, dynamic req, out float ukupnaCena,  bool refund, List<Artikl> artikli)
        {
            dynamic stavka;
            StringBuilder oznake;

            Algs aa = Algs.Instance;

            dynamic bruttoIznos, kolicina, ukupnoTekst, cena, kolicinaTekst, cenaTekst, kolLen, cenaLen;
            ukupnaCena = 0;
            string ime;
            int imLen;
            bool noviRed;
            for (int i = 0; i < req.items.Count; i++)
            {
                stavka = req.items[i];

                oznake = new StringBuilder("(");
                for (int li = 0; li < stavka.labels.Count; li++)
                {
                    oznake.Append(stavka.labels[li].ToString().ToUpper());
                    if (li < stavka.labels.Count - 1)
                    {
                        oznake.Append(",");
                    }
                }
                oznake.Append(")");

                // The unit from artikli is added only when that list has exactly as many entries
                // as req.items, because the two are paired by index.
                if (artikli != null && artikli.Count == req.items.Count)
                {
                    oznake.Append("/" + artikli[i].jed_mere);
                }

                cena = float.Parse(stavka.unitPrice.ToString());
                kolicina = float.Parse(stavka.quantity.ToString());
                bruttoIznos = float.Parse(stavka.totalAmount.ToString());

                // Only the line total is negated for refunds, so quantity and unit price still
                // print as positive numbers.
                if (refund)
                {
                    bruttoIznos *= -1f;
                }

                ukupnaCena += bruttoIznos;

                ime = stavka.name.ToString() + oznake.ToString();

                kolicinaTekst = aa.FormatFloatDecimals(kolicina);
                cenaTekst = aa.FormatFloatDecimals(cena);
                ukupnoTekst = aa.FormatFloatDecimals(bruttoIznos);

                imLen = ime.Length;
                kolLen = kolicinaTekst.Length;
                cenaLen = cenaTekst.Length;

                noviRed = true;

                // A name of up to 10 characters shares its line with the numbers. For a longer
                // name, every chunk but the last is printed on its own line, and the last chunk
                // stays inline only if it also fits in 10 characters.
                if (imLen > 10)
                {
                    List<string> imeRedovi = SingleLineStringToMultilineNoSpaceList(ime);

                    for (int ib=0; ib< imeRedovi.Count -1; ib++)
                    {
                        sb.AppendLine(imeRedovi[ib]);
                    }

                    if (imeRedovi[imeRedovi.Count - 1].Length > 10)
                    {
                        sb.AppendLine(imeRedovi[imeRedovi.Count - 1]);
                    }
                    else
                    {
                        noviRed = false;
                        sb.Append(FR(imeRedovi[imeRedovi.Count - 1], "", 11, 0));
                    }
                }
                else
                {
                    noviRed = false;
                    sb.Append(FR(ime, "", 11, 0));
                }

                // noviRed is true when the previous field ended its line. The next field then
                // starts a new line with spaces as indent: 11 for quantity and 19 for price.
                // AppendLine("\r\n") writes two line breaks here.
                if (noviRed)
                {
                    noviRed = false;
                    sb.AppendLine("\r\n");
                    sb.Append("           " + FR(kolicinaTekst, "", 7));
                    // Quantity text longer than 6 characters, such as "1234.567", pushes the price
                    // onto a new line.
                    if (kolLen > 6)
                    {
                        noviRed = true;
                    }
                }
                else
                {
                    noviRed = false;
                    sb.Append(FR(kolicinaTekst, "", 7));
                    if (kolLen > 6)
                    {
                        noviRed = true;
                    }
                }

                // A price text of 9 characters is still written inline, but because it is longer
                // than 7 it sets noviRed, which sends the total to its own line.
                if (noviRed || cenaLen > 14)
                {
                    noviRed = false;
                    sb.AppendLine("\r\n");
                    sb.Append("                   " + FR(cenaTekst, "", 8));
                    if (cenaLen > 7)
                    {
                        noviRed = true;
                    }
                }
                else
                {
                    noviRed = false;
                    sb.Append(FR(cenaTekst, "", 8));
                    if (cenaLen > 7)
                    {
                        noviRed = true;
                    }
                }

                // A total longer than 6 characters, or one that follows an overflow, goes on its
                // own line through FL. Otherwise it ends the current line.
                if (noviRed || ukupnoTekst.Length > 6)
                {
                    sb.AppendLine("\r\n");
                    sb.AppendLine(FL(ukupnoTekst));
                }
                else
                {
                    sb.AppendLine(ukupnoTekst);
                }

                // Adds a blank gap after each item.
                sb.AppendLine("\r\n");
            }
        }
    }
}
