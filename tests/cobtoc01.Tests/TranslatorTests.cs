/*
 * Runs the built translator and the Perl it writes end to end through Cob, and compares the
 * printed output and the files written with fixed expectations. Each fact builds its own temporary
 * folder, so facts share no files. They cover falling through labels, duplicate labels, arithmetic
 * and storing, control flow, conditions, and file input and output.
 */
using System.IO;
using Xunit;

namespace cobtoc01.Tests
{
    public class TranslatorTests
    {
        [Fact]
        public void Sections_and_paragraphs_fall_through_to_stop_run()
        {
            // Control falls from the section through each paragraph in order until stop run, so
            // _p3 never prints.
            string o = Cob.Run("^+t\n",
                "_main section\ndisplay \"start\"\n_p1\ndisplay \"p1\"\n" +
                "_p2\ndisplay \"p2\"\nstop run\n_p3\ndisplay \"never\"\n");
            Assert.Equal("start\np1\np2\n", o);
            string many = "";
            // 3001 empty labels chain by goto into the final display, which prints once.
            for (int n = 0; n < 3001; n++) many += "_q" + n + "\n";
            Assert.Equal("end\n", Cob.Run("^+t\n", many + "display \"end\"\n"));
        }

        [Fact]
        public void A_paragraph_name_given_twice_stops_with_no_output()
        {
            // The translator's message names open_read_parse and the repeated label, and no t.pl
            // is written.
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
            // Trace: a = b = 7, b = 14, c = 21, q = 22. Then b = 12, r = 21 - 7 = 14, a = 14. Then
            // c = 42, c = 21, q = 7. Then 17 / 5 gives q 3 and r 2. d = 3.33 and q = 3. ix goes 2
            // to 5 to 4 with i = 5, so m2 ( 5 , 2 ) is set.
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
                "display v \" \" v { 4 : } w { 6 : 1 }\nmove \"x  y\" to w { 2 : 4 }\ndisplay w\n");
            // The last two lines trace the substrings: v = bcdxyz, then w = abcdef with "x  y" put
            // at 2 gives ax  yf.
            Assert.Equal("7 14 21 22\n14 12 21 14\n21 7\nq=3 r=2\n3.33 3\n4 5\n9\nbcdxyz xyzf\nax  yf\n", o);
        }
    
        [Fact]
        public void Control_verbs_perform_go_to_and_if_run_as_cobol_does()
        {
            string data = "^+t\n^_i 01|9(3)|0|0|+|0|0|3|0\n^_k 01|9(3)|0|0|+|0|0|3|0\n^_s 01|x(3)|0|0|+|0|0|3|0\n";
            // Each perform ends at the right place: a thru b prints a b, 2 times prints a twice,
            // _inc stops at k3, and varying prints v1 v3 v5. The inline loops print t t, bring k
            // back to 0, and count i3 i2 i1. _sec2 runs through _x up to _sec3. go to _g loops
            // while k < 3.
            string o = Cob.Run(data,
                "_main section\nperform _a thru _b\nperform _a 2 times\nmove 0 to k\n" +
                "perform _inc until k >= 3\ndisplay \"k\" k\nperform _v varying i from 1 by 2 until i > 5\n" +
                "perform 2 times\ndisplay \"t\"\nend-perform\nperform until k = 0\nsubtract 1 from k\nend-perform\n" +
                "perform varying i from 3 by -1 until i < 1\ndisplay \"i\" i\nend-perform\n" +
                "perform _sec2\nperform _g\nmove \"abc\" to s\nmove 10 to i\n" +
                "if s = \"abc\" and ( i > 9 or k = 1 )\nif not s = \"abd\"\ndisplay \"n1\"\nelse\ndisplay \"bad1\"\nend-if\n" +
                "else\ndisplay \"bad2\"\nend-if\nstop run\n" +
                "_a\ndisplay \"a\"\n_b\ndisplay \"b\"\n_inc\nadd 1 to k\n_v\ndisplay \"v\" i\n" +
                "_g\ndisplay \"g\" k\nadd 1 to k\nif k < 3\ngo to _g\nend-if\n" +
                "_sec2 section\ndisplay \"s2\"\n_x\ndisplay \"x\"\n_sec3 section\ndisplay \"s3\"\n");
            Assert.Equal("a b a a k3 v1 v3 v5 t t i3 i2 i1 s2 x g0 g1 g2 n1 ", o.Replace("\n", " "));
        }

        [Fact]
        public void Conditions_compare_x_items_literals_and_spaces_as_strings_the_rest_as_numbers()
        {
            string data = "^+t\n^_s1 01|x(2)|0|0|+|0|0|2|0\n^_s2 01|x(2)|0|0|+|0|0|2|0\n" +
                "^_n1 01|9(2)|0|0|+|0|0|2|0\n^_n2 01|9(2)|0|0|+|0|0|2|0\n";
            // With s1 "10", s2 "9", n1 10 and n2 9, the text compare "10" lt "9" is true, while n1
            // not = 10 and "1-0" eq "10" are false.
            string[] conds = { "s1 < s2", "n1 > n2", "n1 = 10.0", "n1 not = 10", "not n1 < n2",
                               "s1 not > s2", "s2 = spaces", "not ( n1 = 9 or n2 = 10 )",
                               "( n1 = 9 ) or ( \"1-0\" = s1 )" };
            string proc = "move \"10\" to s1\nmove \"9\" to s2\nmove 10 to n1\nmove 9 to n2\n";
            foreach (string c in conds)
            {
                if (c == "s2 = spaces") proc += "move space to s2\n";
                proc += "if " + c + "\ndisplay \"Y\"\nelse\ndisplay \"N\"\nend-if\n";
            }
            Assert.Equal("YYYNYYYYN", Cob.Run(data, proc).Replace("\n", ""));
        }
    
        [Fact]
        public void The_example_reads_in_dat_writes_outfile_and_prints_its_totals()
        {
            // Copies the examples folder in, so the sample's output file is named through the
            // OUTFILE variable set by Cob.Perl.
            string dir = Directory.CreateTempSubdirectory("cobtoc01").FullName;
            foreach (string f in Directory.GetFiles(Path.Combine(Cob.Root, "examples")))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            Assert.Equal("", Cob.Translate(dir, "sample"));
            Assert.Equal("total 35 avg 11.66\nthird ok\ncd-hij\n", Cob.Perl(dir, "sample", "out.dat"));
            Assert.Equal("apple00100\nbanan00200\ncherr00050\n", File.ReadAllText(Path.Combine(dir, "out.dat")));
        }

        [Fact]
        public void Extend_appends_and_a_record_with_decimal_places_is_read_and_written_back()
        {
            // d.dat holds "ab 01250", so nm is "ab " and amt is 12.5. compute gives 25.01, which
            // extend appends as 02501.
            string dir = Cob.Write("^+t\n^*f d.dat\n^_rec 01|x(8)|0|0|f|0|0|8|0\n" +
                "^_nm 05|x(3)|0|0|rec|0|0|3|0\n^_amt 05|9(3)v99|0|0|rec|0|3|5|2\n^:rec nm,amt\n",
                "open input f\nread f at end\ndisplay \"eof\"\nend-read\nclose f\ndisplay nm \"|\" amt\n" +
                "compute amt = amt * 2 + 0.01\nopen extend f\nwrite rec\nclose f\n");
            File.WriteAllText(Path.Combine(dir, "d.dat"), "ab 01250\n");
            Assert.Equal("", Cob.Translate(dir, "t"));
            Assert.Equal("ab |12.5\n", Cob.Perl(dir, "t"));
            // A second run appends the same record again; its printed output is not checked.
            Cob.Perl(dir, "t");
            Assert.Equal("ab 01250\nab 02501\nab 02501\n", File.ReadAllText(Path.Combine(dir, "d.dat")));
        }
    }
}
