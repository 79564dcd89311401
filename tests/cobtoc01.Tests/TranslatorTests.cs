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
    }
}
