/*
 * Generates Perl from the procedure division one statement at a time. proc_codegen splits each
 * statement into tokens and chooses a branch by its verb. Each branch writes indented lines to the
 * "w01" output through w, and uses CobolTranslator's item tables to put $ on item names and to
 * choose text or numeric handling. if_dep is shared block depth: if, read and inline perform raise
 * it, and else and end-* lower it. Each section or paragraph becomes a Perl sub: unit_start
 * rewrites the line at the label's stored position, joins units by goto, and ends PERFORM ranges
 * with returns keyed on @Etn.
 */
using System;
using System.Text.RegularExpressions;
using cobtoc01;

namespace cob3.cob_set
{
    //procedure division 1行ごとにPerlを出力
    public static class pd
    {
        //ary_clear
        public static Int32 RTN = 100;
        public static string[] Rtn = new string[RTN];
        public static string[] Etn = new string[RTN];

        //Hout 次の位置
        public static Int32 Pcnt = 0;

        //節段落名 proc_paraで登録 大きさはMainで行数分
        public static Int32 Pa_idx = 0;
        public static string[] Para;
        public static Int32[] Pa_kbn;//1節 0段落
        public static Int32[] Pa_ichi;//ラベルのHout位置

        //ブロックの深さとその字下げ
        public static Int32 if_dep = 0;
        /// <summary>
        /// Holds the indent from the last if_depth call; w builds it again for every line.
        /// </summary>
        public static string dep0 = "";

        //今の節名
        private static string sec = "";

        /// <summary>
        /// Builds 3 spaces for each level of kbn + depth and returns them through dep as well as
        /// dep0, e.g. kbn 0 and depth 2 give 6 spaces.
        /// </summary>
        public static void if_depth(Int32 kbn, ref string dep, Int32 depth)
        {
            dep0 = "".PadLeft(3 * (kbn + depth), ' ');
            dep = dep0;
        }

        /// <summary>
        /// Turns one statement into Perl lines. The first token, or the whole joined line for else,
        /// end-* and stop run, picks the branch, and each branch emits lines through w or store.
        /// </summary>
        public static void proc_codegen(Int32 Call_cd, string s)
        {
            //proc_paraで出力済み
            if (s == "exit") return;

            //節段落名
            if (s[0] == '_')
            {
                // unit_start reads the newest entry in Para, so this label must already be
                // registered there.
                unit_start();
                return;
            }

            string[] ss = tokens(s);
            Int32 n = ss.Length;
            // st is compared whole for the statements below that are made of fixed words.
            string st = String.Join(" ", ss);

            if (ss[0] == "display")
            {
                string sx = "print ";
                // Each operand is followed by a comma, so the newline literal closes the list,
                // e.g. display a " " b gives print $a, " ", $b, "\n";
                for (Int32 i = 1; i < n; i++) sx += opd(ss[i]) + ", ";
                w(sx + "\"\\n\";");
            }
            else
            if (ss[0] == "move")
            {
                // Only ss[1] is the source. Each token after to is a separate target, so each one
                // gets its own truncation in store.
                for (Int32 j = find(ss, "to", 1) + 1; j < n; j++) store(ss[j], opd(ss[1]));
            }
            else
            if (ss[0] == "compute")
            {
                Int32 e = find(ss, "=", 1);
                // The targets are the tokens before =. The tokens after it pass through opd one by
                // one and are joined again with spaces.
                for (Int32 j = 1; j < e; j++) store(ss[j], list(ss, e + 1, n, " "));
            }
            else
            if (ss[0] == "add" || ss[0] == "subtract")
            {
                //add A... to B... / add A... [to B] giving C... / subtract A... from B... [giving C...]
                string op = ss[0] == "add" ? "to" : "from";
                // find returns n for a missing word, so Math.Min(t, g) ends the first operand list
                // at whichever of to/from or giving comes first.
                Int32 t = find(ss, op, 1);
                Int32 g = find(ss, "giving", 1);
                string a = "(" + list(ss, 1, Math.Min(t, g), " + ") + ")";
                // Trace: add a b giving c has t = n = 5 and g = 3, so c gets ($a + $b). add 1 to c
                // giving q has t = 2 < g = 4, so q gets (1) + $c.
                if (ss[0] == "add" && g < n)
                {
                    if (t < g) a = a + " + " + list(ss, t + 1, g, " + ");
                    for (Int32 j = g + 1; j < n; j++) store(ss[j], a);
                }
                else
                if (g < n)
                {
                    // Only the one operand after from is the minuend, e.g. subtract a from c
                    // giving r stores $c - ($a) into r.
                    for (Int32 j = g + 1; j < n; j++) store(ss[j], opd(ss[t + 1]) + " - " + a);
                }
                else
                {
                    // Without giving, each target after to or from is updated in place, e.g.
                    // subtract 2 from b gives $b = $b - (2) before truncation.
                    for (Int32 j = t + 1; j < n; j++)
                        store(ss[j], opd(ss[j]) + (op == "to" ? " + " : " - ") + a);
                }
            }
            else
            if (ss[0] == "multiply")
            {
                //multiply A by B... [giving C...]
                Int32 b = find(ss, "by", 1);
                // The search for giving starts at b. With giving, each giving target gets A times
                // the operand after by. Without it, each target after by is multiplied by A.
                Int32 g = find(ss, "giving", b);
                if (g < n)
                    for (Int32 j = g + 1; j < n; j++) store(ss[j], opd(ss[1]) + " * " + opd(ss[b + 1]));
                else
                    for (Int32 j = b + 1; j < n; j++) store(ss[j], opd(ss[1]) + " * " + opd(ss[j]));
            }
            else
            if (ss[0] == "divide")
            {
                //divide A into B... [giving C...] / divide A by B giving C... [remainder R]
                Int32 x = find(ss, "into", 1);
                string dvs = opd(ss[1]);
                // With into, the dividend is the operand after into and the divisor is A. Without
                // into, the divisor is taken from after by, and the dividend stays A.
                string dvd = x < n ? opd(ss[x + 1]) : dvs;
                if (x == n)
                {
                    x = find(ss, "by", 1);
                    dvs = opd(ss[x + 1]);
                }
                Int32 g = find(ss, "giving", x);
                // r is n when there is no remainder phrase, so the target loops run to the end.
                // The remainder line comes after the quotient stores and uses the first giving
                // target, already truncated: divide 17 by 5 giving q remainder r sets q = 3, then
                // r = 17 - 3 * 5 = 2.
                Int32 r = find(ss, "remainder", x);
                // Without giving, each target after into is divided in place. With giving, each
                // giving target gets dividend / divisor.
                if (g == n)
                    for (Int32 j = x + 1; j < r; j++) store(ss[j], opd(ss[j]) + " / " + dvs);
                else
                    for (Int32 j = g + 1; j < r; j++) store(ss[j], dvd + " / " + dvs);

                //被除数 - 商 * 除数
                if (r < n) store(ss[r + 1], dvd + " - " + opd(ss[g + 1]) + " * " + dvs);
            }
            else
            if (ss[0] == "set")
            {
                //set I to N / set I up by N / set I down by N
                Int32 t = find(ss, "to", 1);
                // Math.Min picks whichever of up or down appears. The step is ss[u + 2], which
                // skips by, e.g. set ix up by 3 gives $ix = $ix + 3.
                Int32 u = Math.Min(find(ss, "up", 1), find(ss, "down", 1));
                if (t < n)
                    for (Int32 j = 1; j < t; j++) store(ss[j], opd(ss[t + 1]));
                else
                    for (Int32 j = 1; j < u; j++)
                        store(ss[j], opd(ss[j]) + (ss[u] == "up" ? " + " : " - ") + opd(ss[u + 2]));
            }
            else
            if (ss[0] == "if")
            {
                // The opened brace stays open until the matching else or end-if.
                w("if (" + cond(ss, 1, n) + ") {");
                if_dep++;
            }
            else
            if (st == "else")
            {
                // Depth drops so that the brace line sits at the if's level, then rises again for
                // the else body.
                if_dep--;
                w("} else {");
                if_dep++;
            }
            else
            if (st == "end-if" || st == "end-perform" || st == "end-read")
            {
                // end-read closes the else block that read leaves open for its at end statements.
                if_dep--;
                w("}");
            }
            else
            if (ss[0] == "perform")
            {
                perform(ss, s);
            }
            else
            if (ss[0] == "go" && n == 3)
            {
                // Only the three-token form go to X is handled. Perl's goto &X enters sub X in
                // place of the current sub, so control does not come back here.
                w("goto &" + ss[2] + ";");
            }
            else
            if (ss[0] == "open")
            {
                //open input|output|extend F... 読込 作成 追加
                string m = "";
                // A mode word applies to every file name after it until the next mode word, e.g.
                // open input a output b opens a with < and b with >.
                for (Int32 j = 1; j < n; j++)
                {
                    if (ss[j] == "input") m = "<";
                    else
                    if (ss[j] == "output") m = ">";
                    else
                    if (ss[j] == "extend") m = ">>";
                    else
                        w("open(F_" + ss[j] + ", \"" + m + "\", " + file_path(ss[j]) +
                          ") or die \"open " + ss[j] + ": $!\\n\";");
                }
            }
            else
            if (ss[0] == "close")
            {
                for (Int32 j = 1; j < n; j++) w("close(F_" + ss[j] + ");");
            }
            else
            if (ss[0] == "read")
            {
                //次の行をレコードに入れ基本項目に分ける at end は end-read まで
                string r = file_rec(ss[1]);
                // The if tests that a line was read. The else branch opened below takes the at end
                // statements until end-read.
                w("if (defined($" + r + " = <F_" + ss[1] + ">)) {");
                if_dep++;
                w("chomp($" + r + ");");
                string val = "";
                // Only a group record is split into its elementary items; any other record keeps
                // the whole line.
                if (CobolTranslator.Hchild.ContainsKey(r))
                {
                    foreach (string e in elems(r).Split(','))
                    {
                        CobolTranslator.Hvarsh(e, ref val);
                        // Hvarsh on e comes first, so the _Offs, _Keta, PictureClause and
                        // DecimalPlaces read here are those left for e.
                        string sx = "$" + e + " = substr($" + r + ", " + CobolTranslator._Offs + ", " + CobolTranslator._Keta + ")";
                        // Numeric items are scaled down by their decimal places, e.g. with
                        // DecimalPlaces 2, 01250 becomes 1250 / 100 = 12.5.
                        if (CobolTranslator.PictureClause.IndexOf("x") < 0) sx += " / " + pow10(CobolTranslator.DecimalPlaces);
                        w(sx + ";");
                    }
                }
                // Depth steps down and then up again, so } else { lines up with the if.
                if_dep--;
                w("} else {");
                if_dep++;
            }
            else
            if (ss[0] == "write")
            {
                //基本項目から行を作りレコードのファイルへ 英数字は左詰め空白 数字は右詰めゼロ
                string val = "";
                string r = ss[1];
                CobolTranslator.Hvarsh(r, ref val);
                // ParentItem is read right after Hvarsh on the record and gives the file whose F_
                // handle the line is printed to.
                string f = CobolTranslator.ParentItem;
                // A record with no children skips the rebuild and is printed as it stands.
                if (CobolTranslator.Hchild.ContainsKey(r))
                {
                    string fmt = "";
                    string arg = "";
                    foreach (string e in elems(r).Split(','))
                    {
                        CobolTranslator.Hvarsh(e, ref val);
                        Int32 k = CobolTranslator._Keta;
                        arg += ", $" + e;
                        if (CobolTranslator.PictureClause.IndexOf("x") >= 0)
                        {
                            // %-k.ks left-justifies, pads with spaces and cuts to k characters.
                            fmt += "%-" + k + "." + k + "s";
                        }
                        else
                        {
                            // %0k.0f right-justifies and fills with zeros, after the value is
                            // multiplied by 10 to the DecimalPlaces, e.g. 25.01 with 2 places and
                            // width 5 prints 02501.
                            fmt += "%0" + k + ".0f";
                            if (CobolTranslator.DecimalPlaces > 0) arg += " * " + pow10(CobolTranslator.DecimalPlaces);
                        }
                    }
                    w("$" + r + " = sprintf(\"" + fmt + "\"" + arg + ");");
                }
                w("print F_" + f + " $" + r + ", \"\\n\";");
            }
            else
            if (st == "stop run" || st == "goback" || st == "exit program")
            {
                w("exit;");
            }
            else
            {
                // Any other statement prints its text and ends the whole process with exit code 0.
                Console.WriteLine("proc_codegen 命令？ " + s);
                Environment.Exit(0);
            }
        }

        //perform P [thru Q] [N times | until COND | varying I from A by B until COND]
        //Pがなければ end-perform までのループ
        private static void perform(string[] ss, string s)
        {
            // Builds an optional call of a known paragraph and an optional loop header. i marks
            // the first token after the paragraph name and any thru phrase.
            Int32 n = ss.Length;
            Int32 i = 1;
            string call = "";
            if (n > 1 && CobolTranslator.Hparag.ContainsKey(ss[1]))
            {
                string q = ss[1];
                i = 2;
                if (i < n && (ss[i] == "thru" || ss[i] == "through"))
                {
                    q = ss[i + 1];
                    i = i + 2;
                }
                // The last paragraph of the range is pushed on @Etn, so the return in unit_end
                // fires at its end. pop brings back the outer perform's range after the call.
                call = "push(@Etn, \"" + q + "\"); &" + ss[1] + "(); pop(@Etn);";
            }

            string loop = "";
            // times is found by the last token, and the count is ss[i], e.g. perform _a 2 times
            // gives for (1 .. 2).
            if (i < n && ss[n - 1] == "times")
            {
                loop = "for (1 .. " + opd(ss[i]) + ") {";
            }
            else
            if (i < n && ss[i] == "until")
            {
                // Perl's until tests before each pass, so a condition that is already true runs
                // the body zero times.
                loop = "until (" + cond(ss, i + 1, n) + ") {";
            }
            else
            if (i < n && ss[i] == "varying")
            {
                string v = opd(ss[i + 1]);
                // The tokens are read by position, skipping from and by: the variable at i+1, the
                // start at i+3, the step at i+5. varying i from 1 by 2 until i > 5 gives for ($i =
                // 1; !($i > 5); $i += 2).
                loop = "for (" + v + " = " + opd(ss[i + 3]) + "; !(" + cond(ss, find(ss, "until", i) + 1, n) +
                       "); " + v + " += " + opd(ss[i + 5]) + ") {";
            }
            else
            if (call == "" || i < n)
            {
                // Reached when no loop phrase matched: a perform with neither a paragraph nor a
                // loop, or with tokens left after the paragraph, stops translation.
                Console.WriteLine("proc_codegen perform？ " + s);
                Environment.Exit(0);
            }

            if (loop == "")
            {
                // Without a loop, the call is emitted once at the current depth.
                w(call);
                return;
            }

            w(loop);
            if_dep++;
            // With a paragraph, the loop body is just the call and is closed here. An inline
            // perform leaves the loop open for end-perform.
            if (call != "")
            {
                w(call);
                if_dep--;
                w("}");
            }
        }

        //条件 片方が "..." space x項目なら文字で比較 ほかは数字で比較
        private static string[] rel = { "=", ">", "<", ">=", "<=" };
        private static string[] rel_n = { "==", ">", "<", ">=", "<=", "!=" };
        private static string[] rel_s = { "eq", "gt", "lt", "ge", "le", "ne" };
        /// <summary>
        /// Maps each relation's index to its negation: = to != or ne, &gt; to &lt;=, &lt; to &gt;=,
        /// &gt;= to &lt;, &lt;= to &gt;. Index 5 exists only in rel_n and rel_s.
        /// </summary>
        private static Int32[] rel_not = { 5, 4, 3, 2, 1 };

        /// <summary>
        /// Translates ss[from] up to ss[to-1] into a Perl condition one token at a time, joined
        /// with spaces.
        /// </summary>
        private static string cond(string[] ss, Int32 from, Int32 to)
        {
            string sx = "";
            Int32 ng = 0;
            for (Int32 i = from; i < to; i++)
            {
                //not A = B と A not = B は次の比較を反対に
                if (ss[i] == "not" && i + 1 < to && ss[i + 1] != "(")
                {
                    // A not before ( is kept as ! further down. Any other not is dropped and flips
                    // the next relation.
                    ng = 1;
                    continue;
                }

                string t = ss[i];
                Int32 k = Array.IndexOf(rel, t);
                if (k >= 0)
                {
                    if (ng == 1) k = rel_not[k];
                    ng = 0;
                    // The left operand is the token before the relation, or two before it when A
                    // not = B puts not in between.
                    Int32 l = ss[i - 1] == "not" ? i - 2 : i - 1;
                    // Text comparison is used if either side is text, e.g. s1 < s2 gives $s1 lt
                    // $s2, while n1 not = 10 gives $n1 != 10.
                    t = (is_str(ss[l]) || is_str(ss[i + 1])) ? rel_s[k] : rel_n[k];
                }
                else
                if (t == "and") t = "&&";
                else
                if (t == "or") t = "||";
                else
                if (t == "not") t = "!";
                else t = opd(t);

                sx += (sx == "" ? "" : " ") + t;
            }
            return sx;
        }

        private static bool is_str(string t)
        {
            string val = "";
            // Quoted literals and space(s) count as text; zero does not.
            if (t[0] == '"' || t == "space" || t == "spaces") return true;
            // Any other token is text only if it is a known item whose PictureClause contains x.
            return CobolTranslator.Hvarsh(t, ref val) && CobolTranslator.PictureClause.IndexOf("x") >= 0;
        }

        //SELECT ASSIGN 固定のパスか環境変数
        private static string file_path(string f)
        {
            // Hsele gives a fixed path, written as a quoted string. Hsele2 gives an environment
            // variable name, read when the Perl runs.
            if (CobolTranslator.Hsele.ContainsKey(f)) return "\"" + CobolTranslator.Hsele[f] + "\"";
            if (CobolTranslator.Hsele2.ContainsKey(f)) return "$ENV{" + CobolTranslator.Hsele2[f] + "}";

            Console.WriteLine("proc_codegen ファイル？ " + f);
            Environment.Exit(0);
            return "";
        }

        //ファイルのレコード Avar順で親がFの最初の項目
        private static string file_rec(string f)
        {
            string val = "";
            // Returns the first item in Avar order, up to Avar_ix, whose ParentItem is f.
            for (Int32 i = 0; i < CobolTranslator.Avar_ix; i++)
            {
                if (CobolTranslator.Hvarsh(CobolTranslator.Avar[i], ref val) && CobolTranslator.ParentItem == f)
                    return CobolTranslator.Avar[i];
            }

            Console.WriteLine("proc_codegen レコード？ " + f);
            Environment.Exit(0);
            return "";
        }

        //基本項目 Hchildで子の子まで
        private static string elems(string g)
        {
            // An item without children is its own elementary item. Groups expand depth first in
            // Hchild order, e.g. Hchild rec = nm,amt gives nm,amt.
            if (!CobolTranslator.Hchild.ContainsKey(g)) return g;

            string sx = "";
            foreach (string c in ((string)CobolTranslator.Hchild[g]).Split(','))
            {
                sx += (sx == "" ? "" : ",") + elems(c);
            }
            return sx;
        }

        //10のk乗
        private static string pow10(Int32 k)
        {
            // k = 2 gives 100; k = 0 gives 1.
            return "1".PadRight(k + 1, '0');
        }

        //1行出力
        private static void w(string sx)
        {
            string d = "";
            // Each line is indented by 3 spaces per open block and ends in CRLF.
            if_depth(0, ref d, if_dep);
            CobolTranslator.Fwrite("w01", "", d + sx + "\r\n");
        }

        //空白で分ける ""内は分けない
        private static string[] tokens(string s)
        {
            // A line has no more tokens than characters, so s.Length + 1 slots are enough before
            // trimming to n.
            string[] ss = new string[s.Length + 1];
            Int32 n = 0;
            Int32 q = 0;
            string t = "";
            for (Int32 i = 0; i < s.Length; i++)
            {
                // Quote marks toggle q and stay in the token, so display "a b" x gives three
                // tokens.
                if (s[i] == '"') q = 1 - q;
                if (s[i] == ' ' && q == 0)
                {
                    if (t != "") ss[n++] = t;
                    t = "";
                    continue;
                }
                t += s[i];
            }
            if (t != "") ss[n++] = t;

            Array.Resize(ref ss, n);
            return ss;
        }

        //語の位置 なければ長さ
        private static Int32 find(string[] ss, string sx, Int32 from)
        {
            // Returning ss.Length for a missing word lets callers test presence with < n and use
            // the result as a loop end.
            for (Int32 i = from; i < ss.Length; i++)
            {
                if (ss[i] == sx) return i;
            }
            return ss.Length;
        }

        //ss[from]からss[to-1]までのオペランドをopでつなぐ
        private static string list(string[] ss, Int32 from, Int32 to, string op)
        {
            string sx = "";
            for (Int32 i = from; i < to; i++)
            {
                // e.g. op " + " over a b gives $a + $b.
                if (i > from) sx += op;
                sx += opd(ss[i]);
            }
            return sx;
        }

        //代入 数字項目は小数以下Kes桁まで残し、整数項目は小数を落とす
        private static void store(string t, string v)
        {
            string val = "";
            // Only numeric items, whose picture has no x, are truncated. Text items and unknown
            // names are assigned as given.
            if (CobolTranslator.Hvarsh(t, ref val) && CobolTranslator.PictureClause.IndexOf("x") < 0)
            {
                if (CobolTranslator.DecimalPlaces > 0)
                {
                    string p = pow10(CobolTranslator.DecimalPlaces);
                    // %.15g rounds off binary error before int truncates toward zero. For 10 / 3
                    // with 2 places, 333.33... becomes int 333, and 333 / 100 = 3.33.
                    v = "int(sprintf(\"%.15g\", (" + v + ") * " + p + ")) / " + p;
                }
                else
                {
                    v = "int(sprintf(\"%.15g\", " + v + "))";
                }
            }
            w(opd(t) + " = " + v + ";");
        }

        //オペランド 変数は$name 数字 "..." space zero
        private static string opd(string t)
        {
            // Quoted literals pass through unchanged, space(s) become one blank, and zero(s)
            // become 0.
            if (t[0] == '"') return t;
            if (t == "space" || t == "spaces") return "\" \"";
            if (t == "zero" || t == "zeros" || t == "zeroes") return "0";

            Int32 sign = 0;
            Int32 kes = 0;
            string tx = t;
            // A token that is not an item name and that CheckNumericLiteral accepts under picture
            // 9 is returned as it is left in tx. Otherwise each known item name gets $, also
            // inside subscripts and substr. The lookbehind skips names that follow $ or another
            // word character, e.g. tbl[ix-1] becomes $tbl[$ix-1].
            if (!CobolTranslator.Hvar.ContainsKey(t) &&
                CobolTranslator.CheckNumericLiteral("9", ref sign, ref kes, ref tx) == 1) return tx;

            //tbl[ix-1] substr(name,3-1,2)の中も
            return Regex.Replace(t, @"(?<![\w$])[A-Za-z_]\w*", m =>
                CobolTranslator.Hvar.ContainsKey(m.Value) ? "$" + m.Value : m.Value);
        }

        //節段落の始め ラベル位置に前の終わりと sub を入れる
        private static void unit_start()
        {
            // k is the newest entry in Para, the label this line starts.
            Int32 k = Pa_idx - 1;
            string sx = "";
            // The line stored at the label's output position is read back and rewritten with the
            // sub header in front of it.
            CobolTranslator.Fread("w01", Pa_ichi[k], ref sx);

            string head = "static void " + Para[k] + "()\r\n{\r\n";
            // For every label but the first, the previous unit's ending and its closing brace go
            // before the header, so falling through continues into this label.
            if (k > 0) head = unit_end(k - 1, k) + "}\r\n" + head;
            CobolTranslator.Frewrite("w01", Pa_ichi[k], head + sx);

            // sec changes only after the previous unit's ending was built, so that ending used the
            // section the previous unit belongs to.
            if (Pa_kbn[k] == 1) sec = Para[k];

            //最後の終わりと最初の呼び出し
            CobolTranslator.Hout3[0] = unit_end(k, -1) + "}\r\n&" + Para[0] + "();\r\n";
            // Hout3[0] is overwritten at every label. After the last label it holds that label's
            // ending with exit, its closing brace, and the call of the first unit.
            CobolTranslator.Hout3ix = 1;
        }

        //PERFORMの終わりならreturn 次の節段落へgoto 最後はexit
        private static string unit_end(Int32 u, Int32 next)
        {
            string sx = "";
            // A paragraph ends a perform range when its name is on top of @Etn.
            if (Pa_kbn[u] == 0) sx = unit_ret(Para[u]);
            // At the end of a section or of the last unit, the current section's name is checked
            // too, so perform _sec2 returns after its paragraph _x when _sec3 begins.
            if ((next < 0 || Pa_kbn[next] == 1) && sec != "") sx += unit_ret(sec);

            // With no perform active, no return fires, so control goes to the next unit, or exits
            // after the last one.
            if (next < 0) return sx + "exit;\r\n";
            return sx + "goto &" + Para[next] + ";\r\n";
        }

        private static string unit_ret(string p)
        {
            // $Etn[-1] is the innermost perform's end label. On an empty @Etn it is undef and
            // matches no name.
            return "return if ($Etn[-1] eq \"" + p + "\");\r\n";
        }
    }
}
