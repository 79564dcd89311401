using System.IO;
using Xunit;

namespace cobtoc01.Tests
{
    public class TranslatorTests
    {
        [Fact]
        public void Sections_and_paragraphs_fall_through_to_stop_run()
        {
            string o = Cob.Run("^+t\n",
                "_main section\ndisplay \"start\"\n_p1\ndisplay \"p1\"\n" +
                "_p2\ndisplay \"p2\"\nstop run\n_p3\ndisplay \"never\"\n");
            Assert.Equal("start\np1\np2\n", o);
        }

        [Fact]
        public void A_paragraph_name_given_twice_stops_with_no_output()
        {
            string dir = Cob.Write("^+t\n", "_p1\ndisplay \"a\"\n_p1\ndisplay \"b\"\n");
            string o = Cob.Translate(dir, "t");
            Assert.Contains("open_read_parse", o);
            Assert.Contains("_p1", o);
            Assert.False(File.Exists(Path.Combine(dir, "t.pl")));
        }
    
        [Fact]
        public void Data_verbs_compute_and_store_as_cobol_does()
        {
            string data = "^+t\n" +
                "^_a 01|9(3)|0|0|+|0|0|3|0\n^_b 01|9(3)|0|0|+|0|0|3|0\n^_c 01|9(5)|0|0|+|0|0|5|0\n" +
                "^_d 01|9(3)v99|0|0|+|0|0|5|2\n^_q 01|9(3)|0|0|+|0|0|3|0\n^_r 01|9(3)|0|0|+|0|0|3|0\n" +
                "^_w 01|x(6)|0|0|+|0|0|6|0\n^_v 01|x(6)|0|0|+|0|0|6|0\n^_i 01|9(3)|0|0|+|0|0|3|0\n" +
                "^_m2 01|9(3)|0|6|+|3:2|0|3|0\n^/ix m2\n";
            string o = Cob.Run(data,
                "move 7 to a b\nadd a to b\nadd a b giving c\nadd 1 to c giving q\n" +
                "display a \" \" b \" \" c \" \" q\n" +
                "subtract 2 from b\nsubtract a from c giving r\nmultiply 2 by a\n" +
                "display a \" \" b \" \" c \" \" r\n" +
                "multiply a by 3 giving c\ndivide 2 into c\ndivide 3 into c giving q\ndisplay c \" \" q\n" +
                "divide 17 by 5 giving q remainder r\ndisplay \"q=\" q \" r=\" r\n" +
                "~<compute d =\n10 / 3 >~\ncompute q = 7 / 2\ndisplay d \" \" q\n" +
                "set ix to 2\nset ix up by 3\nset i to ix\nset ix down by 1\ndisplay ix \" \" i\n" +
                "move 9 to m2 ( i , ix - 2 )\ndisplay m2 ( 5 , 2 )\n" +
                "move \"abcdef\" to w\nmove \"xyzxyz\" to v\nmove w { 2 : 3 } to v { 1 : 3 }\n" +
                "display v \" \" v { 4 : } w { 6 : 1 }\n");
            Assert.Equal("7 14 21 22\n14 12 21 14\n21 7\nq=3 r=2\n3.33 3\n4 5\n9\nbcdxyz xyzf\n", o);
        }
    }
}
