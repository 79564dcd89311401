/*
 * Runs one translation. It clears the CobolTranslator tables, gives the input path args[0] to
 * dd_set and pd_set, sizes pd's label arrays, parses the input, then writes the result to args[1].
 */
using System;
using System.Text;
using cob3.cob_set;

namespace cobtoc01
{
    public static class Program
    {
        //cobtoc01 INPUT OUTPUT.pl
        public static void Main(string[] args)
        {
            //Shift_JIS
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            CobolTranslator.ary_clear();
            CobolTranslator.dd_set(args[0]);
            CobolTranslator.pd_set(args[0]);
            // Each label array gets Apro_ix + 1 slots, and all three are allocated before
            // open_read_parse runs.
            pd.Para = new string[CobolTranslator.Apro_ix + 1];
            pd.Pa_kbn = new Int32[CobolTranslator.Apro_ix + 1];
            pd.Pa_ichi = new Int32[CobolTranslator.Apro_ix + 1];
            CobolTranslator.open_read_parse();
            CobolTranslator.Ftext(args[1], "");
        }
    }
}
