using System.Text;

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
            CobolTranslator.open_read_parse();
            CobolTranslator.Ftext(args[1], "");
        }
    }
}
