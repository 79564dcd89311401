/*
 * Calls CobolTranslator's rule methods directly in this process. Chk loads Hvar with two tables
 * and two plain items, runs array_chk2 on a statement, and squeezes spaces for comparison. The
 * facts fix how subscripts and reference modification are rewritten and what CheckNumericLiteral
 * returns.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace cobtoc01.Tests
{
    //the first commit's rules, called in this process
    public class RuleTests
    {
        static string Chk(string sx)
        {
            // Hvar is static, so these entries stay set for later calls in the same process.
            CobolTranslator.Hvar["tbl"] = "01|9(3)|0|5|+|5|0|3|0";
            CobolTranslator.Hvar["tbl2"] = "01|9(3)|0|30|+|10:3|0|3|0";
            CobolTranslator.Hvar["i"] = "01|9(3)|0|0|+|0|0|3|0";
            CobolTranslator.Hvar["j"] = "01|9(3)|0|0|+|0|0|3|0";
            CobolTranslator.array_chk2(ref sx);
            return Regex.Replace(sx, " +", " ").Trim();
        }

        [Fact]
        public void Array_chk2_rewrites_subscripts_of_tables_only()
        {
            // Subscripts become zero-based: a constant drops by one and an expression gets 1
            // subtracted per dimension (j + 1 gives j+0). Parentheses around a plain expression
            // stay.
            Assert.Equal("move tbl[i-1] to tbl[2]", Chk("move tbl ( i ) to tbl ( 3 )"));
            Assert.Equal("move tbl2[i-1][j+0] to tbl2[2][j-2]", Chk("move tbl2 ( i , j + 1 ) to tbl2 ( 3 , j - 1 )"));
            Assert.Equal("compute i = ( i + j ) * 2", Chk("compute i = ( i + j ) * 2"));
            Assert.Equal("move tbl[0] to i , j", Chk("move tbl ( 1 ) to i , j"));
        }

        [Fact]
        public void Array_chk2_rewrites_each_reference_modification()
        {
            // Each { start : length } becomes substr with the start lowered by one; an empty
            // length is dropped.
            Assert.Equal("move substr(i,3-1,2) to substr(j,1-1,2)", Chk("move i { 3 : 2 } to j { 1 : 2 }"));
            Assert.Equal("display substr(i,3-1)", Chk("display i { 3 : }"));
        }

        [Fact]
        public void CheckNumericLiteral_reads_sign_places_m_and_picture()
        {
            int sign = 0, kes = 0;
            string xx = "-12.50";
            // A leading - gives sign 1 and + gives sign 2; kes counts the digits after the point.
            Assert.Equal(1, CobolTranslator.CheckNumericLiteral("9(3)", ref sign, ref kes, ref xx));
            Assert.Equal((1, 2), (sign, kes));
            xx = "+5";
            Assert.Equal(1, CobolTranslator.CheckNumericLiteral("9(3)", ref sign, ref kes, ref xx));
            Assert.Equal((2, 0), (sign, kes));
            // A second point is still accepted, with kes 0.
            xx = "1.2.3";
            Assert.Equal(1, CobolTranslator.CheckNumericLiteral("9(3)", ref sign, ref kes, ref xx));
            Assert.Equal(0, kes);
            // A trailing m gives sign 10 and is stripped under 9(3), but stays under 9v9.
            xx = "12m";
            Assert.Equal(1, CobolTranslator.CheckNumericLiteral("9(3)", ref sign, ref kes, ref xx));
            Assert.Equal((10, "12"), (sign, xx));
            xx = "12m";
            CobolTranslator.CheckNumericLiteral("9v9", ref sign, ref kes, ref xx);
            Assert.Equal("12m", xx);
            xx = "abc";
            Assert.Equal(0, CobolTranslator.CheckNumericLiteral("9(3)", ref sign, ref kes, ref xx));
            xx = "5";
            // Pictures x(3) and S9(3) both give result 9.
            Assert.Equal(9, CobolTranslator.CheckNumericLiteral("x(3)", ref sign, ref kes, ref xx));
            Assert.Equal(9, CobolTranslator.CheckNumericLiteral("S9(3)", ref sign, ref kes, ref xx));
        }
    }
}
