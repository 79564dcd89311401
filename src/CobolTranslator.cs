/*
 * Translates a COBOL program, given as a preprocessed Shift_JIS text, into Perl source lines.
 * dd_set reads the caret-marked definition records that come before the "procedure division" line
 * into the static hashtables. pd_set reads the same file again, keeping the procedure lines in
 * Apro and joining "~<" … ">~" blocks into single lines. open_read_parse registers every label,
 * rewrites subscripts and reference modification through array_chk2 and array_set2, and passes
 * each line to pd.proc_codegen, while emitted lines go through Fwrite into Hout or a work file.
 * Ftext then writes the collected lines to the target, and dd_set must run before open_read_parse
 * because array_chk2 rewrites a subscript only when Hvarsh finds the name in Hvar.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Runtime.InteropServices;
using cob3.cob_set;


namespace cobtoc01
{
    /// <summary>
    /// All tables, counters and lookup results are static, so the methods share one set of state
    /// for the whole process.
    /// </summary>
    public static class CobolTranslator
    {
        public static int LOG = 0;

        /// <summary>
        /// Filled by dd_set from the "^+" record with everything after the two-character marker,
        /// spaces included.
        /// </summary>
        public static string Pg_name;


        /// <summary>
        /// Chooses the output path: "hash" sends Fwrite to Fwrite_h and Ftext to Ftext_h, and
        /// "file" sends them to Fwrite_f and Ftext_f. With any other value Fwrite returns 0 and
        /// stores nothing, while Fread and Frewrite return early for "mysql" and end the process
        /// for "file".
        /// </summary>
        private static string Out_F = "hash";//hash file mysql

        /// <summary>
        /// 1 while Out_F_sw is open; Fwrite_f sets it on its first write and Ftext_f clears it
        /// after closing the writer, so a later Fwrite_f reopens and overwrites the work file.
        /// </summary>
        private static int Out_F_open = 0;

        //●テキスト出力 書込用
        private static string Out_F_file = "cobtoc_work.txt";
        /// <summary>
        /// Work-file writer for file mode; Ftext_f closes it before reading Out_F_file back so that
        /// all buffered lines are on disk.
        /// </summary>
        private static StreamWriter Out_F_sw;

        //Hout is "Ftext_h"
        public static Hashtable Hout = new Hashtable();

        /// <summary>
        /// Ftext_h writes entries 0 to Hout3ix-1 of this table after all of Hout, skipping empty
        /// strings; entries must be stored under int keys, since the loop looks them up by Int32
        /// index.
        /// </summary>
        public static Hashtable Hout3 = new Hashtable();
        public static int Hout3ix = 0;

        //file
        public static Hashtable Hsele = new Hashtable();
        //system
        public static Hashtable Hsele2 = new Hashtable();

        //var
        //変数名Kと値[Lev|Pic|Redf|Ocurs|Oya|Ocurs_set|Offs|Keta|Kes]Vを登録
        public static Hashtable Hvar = new Hashtable();
        //同じく変数下に子を値にして登録
        public static Hashtable Hchild = new Hashtable();

        //同じく
        public static string DataLevel;
        /// <summary>
        /// Each Hvarsh call first resets these fields to "" or -1. On a hit it fills them from the
        /// '|' fields of the Hvar value into DataLevel, PictureClause, _Redf, _Ocurs, ParentItem,
        /// _Ocurs_set, _Offs, _Keta and DecimalPlaces, in that order. Callers such as array_chk2
        /// and suji_chk_arith read them right after the call, so a later Hvarsh on another name
        /// overwrites what they read.
        /// </summary>
        public static string PictureClause;
        public static string _Redf;
        public static string _Ocurs;
        public static string ParentItem;
        /// <summary>
        /// array_chk2 treats a name as an array only when this field is not "0". array_set2 takes
        /// the number of ':' characters in it as the number of comma separators, so one ':' means
        /// two subscripts.
        /// </summary>
        public static string _Ocurs_set;
        public static int _Offs;
        public static int _Keta;
        public static int DecimalPlaces;

        //同じく変数名KでINDEX
        public static Hashtable Hindex = new Hashtable();
        //同じく
        public static Hashtable Hparag = new Hashtable();

        //節名Kと出力行数Vを登録
        public static Hashtable Hsection = new Hashtable();

        //同じくＫにON,FDを連結して登録
        public static Hashtable Hascend = new Hashtable();

        /// <summary>
        /// Names in the order perl_var_val and perl_index_var registered them; Avar_ix is both the
        /// count and the next free slot, and the array keeps its length of 1000.
        /// </summary>
        public static string[] Avar = new string[1000];
        public static int Avar_ix = 0;

        /// <summary>
        /// Procedure-division lines stored by pd_set; Apro_ix is the number in use. Entries blanked
        /// to "" by the join pass stay in place and are skipped by the readers.
        /// </summary>
        public static string[] Apro = new string[3000];//コボル＞１２００行程度
        public static int Apro_ix = 0;

        private static int Array_set_sw = 0;

        /// <summary>
        /// Set to 1 by pd_set as soon as a stored line starts with "~&lt;", which turns on the
        /// continuation-join pass after reading.
        /// </summary>
        private static int Cr_rn = 0;

        /// <summary>
        /// Becomes 1 after open_read_parse writes the DB header lines, so they appear once, just
        /// before the first line that is not a '#' comment.
        /// </summary>
        private static int Connec = 0;

        /// <summary>
        /// Reads only the definition part of the file, stopping at the first line containing both
        /// "procedure " and " division". Each line starting with '^' is routed by its second
        /// character: '_' goes to perl_var_val, '*' to perl_select_file, '?' to perl_select_file2,
        /// '/' to perl_index_var, '!' to perl_ascend_var and ':' to perl_child_list, while '+' sets
        /// Pg_name. Lines with any other start are read and dropped. The registration methods that
        /// check for a repeated name end the process when they find one.
        /// </summary>
        public static void dd_set(string file)
        {
            StreamReader sr = new StreamReader(
                                        file,
                                        Encoding.GetEncoding("Shift_JIS"));

            string s;
            while ((s = sr.ReadLine()) != null)
            {
                //
                //var_subの行ごとまわす　終期
                if (s.IndexOf("procedure ") >= 0 && s.IndexOf(" division") >= 0)
                {
                    // The header line itself is not handled; pd_set later opens the same file and
                    // starts collecting right after this line.
                    break;//While s
                }
                else
                //
                if (s[0] == '^' && s[1] == '_')
                {
                    //入力データ定義?var_sub　perl変数val格納
                    perl_var_val(s);//_で画面、変数

                    continue;
                }
                else
                if (s[0] == '^' && s[1] == '*')
                {
                    //入力データ定義?var_sub select_var assign
                    perl_select_file(s);

                    continue;
                }
                else
                if (s[0] == '^' && s[1] == '?')
                {
                    //入力データ定義?var_sub select_var system
                    perl_select_file2(s);

                    continue;
                }
                else
                if (s[0] == '^' && s[1] == '/')
                {
                    //入力データ定義?var_sub index_var
                    perl_index_var(s);

                    continue;
                }
                else
                if (s[0] == '^' && s[1] == '!')
                {
                    //入力データ定義?ascend_var ON FD
                    perl_ascend_var(s);

                    continue;
                }
                else
                if (s[0] == '^' && s[1] == ':')
                {
                    //入力データ定義?child_list
                    perl_child_list(s);

                    continue;
                }
                else
                if (s[0] == '^')
                {
                    // A '^' record whose second character is none of those listed above falls
                    // through here and is ignored.
                    if (s[1] == '+')
                    {
                        s = s.Remove(0, 2);//^*除去
                        // The marker is removed by position, so the name is the rest of the line
                        // exactly as read.
                        Pg_name = s;

                        continue;
                    }
                }
                //
            }//While s

            sr.Close();

        }

        /// <summary>
        /// Collects the lines after "procedure division" into Apro, skipping empty ones. Apro
        /// doubles when it is full.
        /// </summary>
        public static void pd_set(string file)
        {
            // Opens the file from the start again and relies on the same "procedure division"
            // header that ended dd_set.
            StreamReader sr = new StreamReader(
                                        file,
                                        Encoding.GetEncoding("Shift_JIS"));

            // Stays 0 through the definition part, so those lines are never stored; after the
            // header it is 1 for the rest of the file and every non-empty line is kept.
            Int32 mode = 0;//0非procedure 1文字set 2行毎入力
            string s;
            while ((s = sr.ReadLine()) != null)
            {
                //
                //Aproに行数分読込終期
                if (s.IndexOf("procedure ") >= 0 && s.IndexOf(" division") >= 0)
                {
                    //コボル～０から無視等
                    mode = 1;
                    continue;
                }
                else
                if (mode == 1)
                {
                    // Empty input lines are never stored, so any "" found later in Apro was
                    // blanked by the join pass below.
                    if (s == "") continue;
                    // A line starting "~<" opens a continuation block that ends at the first later
                    // line containing ">~".
                    if (s[0] == '~' && s[1] == '<')
                    {
                        Cr_rn = 1;
                    }

                    // With the initial 3000 slots, the first growth comes at the 3001st stored
                    // line and gives 6000 slots.
                    if (Apro_ix == Apro.Length) Array.Resize(ref Apro, Apro_ix * 2);
                    Apro[Apro_ix++] = s;

                    continue;
                }
                //
            }//While s

            sr.Close();

            //●ソース行連結処理
            //
            if (Cr_rn == 1)
            {
                // The join below runs only when pd_set saw at least one "~<" line, and it works in
                // place on Apro.
                string s1 = "";
                string s2 = "";
                string so = "";
                for (Int32 i = 0; i < Apro_ix; i++)
                {
                    s1 = Apro[i];
                    if (s1 == "") continue;

                    // Later lines are appended to the opening line, each after one space, up to
                    // and including the line that holds ">~". For example, "~<move a", "  to b"
                    // and "c>~" become "move a   to b c" in the first slot. The other two slots
                    // are set to "" so that open_read_parse skips them.
                    if (s1[0] == '~' && s1[1] == '<')
                    {
                        so = "";
                        Int32 cn = 0;
                        for (Int32 j = i + 1; j < Apro_ix; j++)
                        {
                            s2 = Apro[j];
                            if (s2.IndexOf(">~") >= 0)
                            {
                                s2 = s2.Replace(">~", "");
                                so = so + " " + s2;
                                Apro[j] = "";
                                cn = j;
                                break;
                            }
                            // Middle lines lose only trailing spaces, so their leading indentation
                            // stays in the joined text, as with the spaces before "to" in the
                            // example above; the closing line is not trimmed.
                            s2 = s2.TrimEnd();
                            so = so + " " + s2;
                            Apro[j] = "";
                            continue;
                        }
                        s1 = s1 + so;
                        s1 = s1.Replace("~<", "");
                        s1 = s1.Replace(">~", "");
                        Apro[i] = s1;
                        // cn points at the closing line so the outer loop resumes after it. When
                        // no line holds ">~", all remaining lines are absorbed and cn stays 0, so
                        // the outer loop restarts at index 1. By then the opening line no longer
                        // starts with "~<" and the absorbed slots are empty, so no text is joined
                        // twice.
                        i = cn;
                    }
                }
            }
        }

        /// <summary>
        /// Resets the first pd.RTN entries of both pd.Rtn and pd.Etn to "".
        /// </summary>
        public static void ary_clear()
        {
            for (Int32 i = 0; i < pd.RTN; i++)
            {
                pd.Rtn[i] = pd.Etn[i] = "";
            }
        }

        /// <summary>
        /// Works in two passes over Apro. The first records every label line, one starting with
        /// '_', so that proc_para can check that each label it meets was registered. The second
        /// handles each line in order, and that order sets the order of lines in Hout. Duplicate or
        /// malformed labels end the process with a console message before any output line is
        /// written.
        /// </summary>
        public static void open_read_parse()
        {
            //●
            //段落名スタート文字
            string s = "";
            for (Int32 i = 0; i < Apro_ix; i++)
            {
                s = Apro[i];
                if (s == "") continue;

                if (s[0] == '_')
                {
                    //_でスタート節段落名は異なるのでHashtableに登録し
                    //program_id等別なもの区別できる
                    if (s.IndexOf(" section") >= 0)
                    {
                        // For "_name section" only "_name" is stored, in both Hsection and Hparag;
                        // a label containing " section" whose second word is something else ends
                        // the process.
                        string[] ss = s.Split(' ');

                        if (ss[1] == "section")
                        {
                            s = ss[0];
                            if (Hsection.ContainsKey(s))
                            {
                                Console.WriteLine("open_read_parse 節名すでにあります？ " + s);
                                Environment.Exit(0);
                            }

                            //節段落名設定
                            Hsection[s] = "";
                        }
                        else
                        {
                            Console.WriteLine("open_read_parse 節、段落名？ " + s);
                            Environment.Exit(0);
                        }
                    }

                    // Sections land in Hparag too, so a section and a paragraph with the same name
                    // are caught here as a duplicate. The "" placeholder is replaced by the output
                    // line index when proc_para reaches the label.
                    if (Hparag.ContainsKey(s))
                    {
                        Console.WriteLine("open_read_parse 節、段落名すでにあります？ " + s);
                        Environment.Exit(0);
                    }

                    //段落名設定
                    Hparag[s] = "";
                }
            }

            // Passed as 0 to every pd.proc_codegen call made here.
            Int32 Call_cd = 0;
            for (Int32 i = 0; i < Apro_ix; i++)
            {
                s = Apro[i];
                if (s == "") continue;

                // A '#' line becomes a "//" comment line in Hout, and Ftext_h later strips the
                // "//", so "#note" comes out as the Perl comment "#note".
                if (s[0] == '#')
                {
                    s = @"//" + s + "\r\n";
                    Fwrite("w01", "", s);
                }
                else
                {
                    // The DB header is three constant lines, written once just before the first
                    // non-comment line.
                    if (Connec == 0)
                    {
                        string s1 =
                             "$_TABL01=\"xxx_tabl\"; #//DB テーブル名をセット\r\n" +
                             "#&Connect(); #//DB\r\n" +
                             "#&UnConnect(); #//DB\r\n";
                        Fwrite("w01", "", s1);
                        Connec = 1;
                    }

                    //
                    //段落名
                    //
                    proc_para(s);

                    //
                    // "で囲まれた""内は変数チェック対象としない
                    // なおかつ "の前後に配列指定((xx+1))が来た場合も無視
                    //
                    if (s.IndexOf("\"") >= 0)
                    {
                        // Looks for "(", ")", ",", "+", "-" or a space inside a quoted literal. If one is
                        // found, only the parts outside quotes go through array_chk2, so text
                        // inside strings is never rewritten as a subscript.
                        Int32 w = 0;
                        Int32 del = 0;
                        for (Int32 j = 0; j < s.Length; j++)
                        {
                            // w is 1 while inside a literal and is toggled by each '"'. For
                            // display "A B" the space inside the quotes sets del, while display
                            // "AB" leaves del at 0.
                            if (w == 0 && s[j] == '"')
                            {
                                w = 1;
                                continue;
                            }
                            if (w == 1 && s[j] == '"')
                            {
                                w = 0;
                                continue;
                            }
                            if (w == 1)
                            {
                                if(s[j] == '(' || s[j] == ')' ||
                                   s[j] == ',' || s[j] == '+' ||
                                   s[j] == '-' || s[j] == ' '
                                )
                                {
                                    del = 1;//削除対象
                                    break;
                                }
                            }
                        }

                        // With no delimiter inside any literal, the whole line, literals included,
                        // goes to array_chk2 in one piece.
                        if (del == 0)
                        {
                            array_chk2(ref s);
                        }else
                        {
                            //上記""内に条件がはいってるため以下処理
                            Int32 end_w = 0;
                            // Split with RemoveEmptyEntries drops the empty piece after a closing
                            // quote at the end of the line, so Join would lose that quote, and
                            // end_w adds it back. For display "A B" the parts are "display " and
                            // "A B", and the rebuilt line is the padded first part, a quote, A B
                            // and the restored closing quote.
                            if (s[s.Length - 1] == '"')
                            {
                                end_w = 1;
                            }

                            string[] parts = s.Split(new char[] { '"' }, StringSplitOptions.RemoveEmptyEntries);
                            // Even-numbered parts are taken as the text outside quotes; each is
                            // rewritten and padded with a space on both sides, so the code stays
                            // separated from the quote characters after joining.
                            for (Int32 j = 0; j < parts.Length; j += 2)
                            {
                                array_chk2(ref parts[j]);
                                parts[j] = ' ' + parts[j] + ' ';
                            }

                            string sj = String.Join("\"", parts);
                            if (end_w == 1) sj = sj + '"';

                            s = sj;
                        }
                    }
                    else
                    {
                        // Lines without any quote are rewritten whole.
                        array_chk2(ref s);
                    }

                    //--Perlコンバート--//

                    pd.proc_codegen(Call_cd, s);

                }
            }//For i
        }

        /// <summary>
        /// Writes output only for the exact line "exit" and for label lines starting with '_'; any
        /// other line passes through without output here. For a label it writes "name:" and records
        /// the label's output index in Hsection, Hparag and the pd paragraph arrays. pd.Pa_idx
        /// advances by one for each label.
        /// </summary>
        static private void proc_para(string sx)
        {
            string dep0 = "";

            //exitのみbefsで置換
            if (sx == "exit")
            {
                // The indent written is pd.dep0, read after pd.if_depth(0, ...) is called. Ftext_h
                // later turns the resulting "int exit; //exit" line into "   #exit".
                pd.if_depth(0, ref dep0, pd.if_dep);
                dep0 = pd.dep0 + "int exit; //" + sx + "\r\n";
                Fwrite("w01", "", dep0);
                return;
            }


            //節段落名
            if (sx[0] == '_')
            {
                //節段落名処理
                Int32 flg = 0;
                // A section header is reduced to its name and flagged, so its label line carries
                // no "section" word.
                if (sx.IndexOf(" section") >= 0)
                {
                    string[] ss = sx.Split(' ');

                    if (ss[1] == "section")
                    {
                        sx = ss[0];
                        flg = 1;
                    }
                    else
                    {
                        Console.WriteLine("proc_para 節、段落名？ " + sx);
                        Environment.Exit(0);
                    }
                }

                pd.if_depth(0, ref dep0, pd.if_dep);
                dep0 = "" + pd.dep0 + sx + ":" + '\r' + '\n';
                // ichi is the Hout index of the label line in hash mode (1 in file mode), so the
                // tables below point at where the label sits in the output.
                Int32 ichi = Fwrite("w01", "", dep0);
                if (flg == 1)
                {
                    if (!Hsection.ContainsKey(sx))
                    {
                        Console.WriteLine("proc_para 節名ない？ " + sx);
                        Environment.Exit(0);
                    }

                    // Both lookups above depend on open_read_parse's first pass. Sections get
                    // Pa_kbn 1 and paragraphs get 0, in the same Pa_idx slot as the name and
                    // position.
                    Hsection[sx] = ichi;
                    pd.Pa_kbn[pd.Pa_idx] = 1;//段落名和
                }
                if (flg == 0) pd.Pa_kbn[pd.Pa_idx] = 0;//段落名

                if (!Hparag.ContainsKey(sx))
                {
                    Console.WriteLine("proc_para 節、段落名ない？ " + sx);
                    Environment.Exit(0);
                }

                Hparag[sx] = ichi;
                pd.Para[pd.Pa_idx] = sx;
                pd.Pa_ichi[pd.Pa_idx] = ichi;
                pd.Pa_idx++;

                return;
            }


        }

        /// <summary>
        /// Walks the space-separated tokens of an arithmetic expression against the picture pic of
        /// its target. Pictures with lowercase 'x' or uppercase 'S' are passed over at once;
        /// otherwise flg is 1 for pictures without 'v' and 2 for those with one. The loop returns
        /// at the first operand that carries a fraction. For flg 1 that is a variable whose picture
        /// has 'v' or a literal with a decimal point; for flg 2 it is only such a literal. Each
        /// Hvarsh call along the way refills the shared picture fields.
        /// </summary>
        public static void suji_chk_arith(String pic, ref string ss)
        {
            //arithは^/_tuika 設定分のみ変換
            if (pic.IndexOf("x") >= 0 || pic.IndexOf("S") >= 0) return;

            Int32 flg = 0;
            if (pic.IndexOf("v") >= 0)
            {
                flg = 2;
            }
            else
            {
                flg = 1;
            }

            bool bb;
            string val = "";
            string[] sx = ss.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // Operators are recognised only as separate tokens, so "a+1" is one token and is
            // looked up whole.
            for (int j = 0, i = sx.Length; j < i; j++)
            {
                if (sx[j] == "+" || sx[j] == "-" || sx[j] == "*" ||
                    sx[j] == "/" || sx[j] == "%"
                ) continue;

                bb = Hvarsh(sx[j], ref val);

                if (flg == 1)
                {
                    if (bb == true)
                    {
                        // PictureClause here is the operand's picture, just set by Hvarsh, not
                        // pic.
                        if (PictureClause.IndexOf("v") >= 0)
                        {
                            return;
                        }
                    }
                    else
                    {
                        Int32 sign = 0;
                        Int32 dot = 0;
                        String tx = sx[j];
                        // tx is a copy, so the 'm' stripping in CheckNumericLiteral does not reach
                        // sx; for "1.5", dot is 1 and the loop returns.
                        Int32 rt = CheckNumericLiteral(pic, ref sign, ref dot, ref tx);
                        if (rt == 1)
                        {
                            if (dot > 0)
                            {
                                return;
                            }
                        }
                    }
                }

                if (flg == 2)
                {
                    if (bb != true)
                    {
                        Int32 sign = 0;
                        Int32 dot = 0;
                        String tx = sx[j];
                        Int32 rt = CheckNumericLiteral(pic, ref sign, ref dot, ref tx);
                        if (rt == 1)
                        {
                            if (dot > 0)
                            {
                                return;
                            }
                        }
                    }
                }
            }//Inner For j
        }

        /// <summary>
        /// Checks whether xx is a numeric literal: an optional leading '+' or '-', then digits and
        /// '.' characters, then an optional trailing 'm'. It returns 0 when any other character
        /// appears, 9 when the literal is numeric but pic holds 'x' or 'S', and 1 otherwise. sign
        /// is 1 for '-', 2 for '+' and 0 for none, plus 10 when the 'm' is present; kes gets the
        /// number of digits after a single point. For "-12.50m" with pic "9(5)", sign becomes 11,
        /// kes becomes 2 and xx is returned as "-12.50".
        /// </summary>
        public static Int32 CheckNumericLiteral(string pic, ref Int32 sign, ref Int32 kes, ref string xx)
        {
            Int32 flg = 1;
            Int32 kihon = 0;
            Int32 max = xx.Length - 1;
            Int32 em = 0;
            Int32 ketapos = -1;//小数点桁数

            Int32 hi = 0;
            sign = 0;
            if (xx[0] == '-' || xx[0] == '+')
            {
                kihon = 1;
                if (xx[0] == '-') sign = 1;
                else
                if (xx[0] == '+') sign = 2;
            }

            if (xx[max] == 'm')
            {
                max = xx.Length - 2;
                em = 1;
                sign = sign + 10;
            }

            for (int i = kihon; i <= max; i++)
            {
                if (xx[i] == '.')
                {
                    ketapos = i;
                    hi++;
                }
                if (xx[i] != '.' && (xx[i] < '0' || xx[i] > '9'))
                {
                        flg = 0;
                        break;
                }
            }

            if (flg == 0) return 0;

            if (flg == 1)
            {
                if (hi == 1 && kihon <= ketapos && ketapos <= max)
                {
                    kes = max - ketapos;
                }
                else
                {
                    kes = 0;
                }

                // The picture test comes after the character scan, so non-numeric text returns 0
                // whatever the picture, and sign and kes are already set when 9 is returned.
                if (pic.IndexOf("x") >= 0 || pic.IndexOf("S") >= 0)
                {
                        Console.WriteLine("suji_chk ER PIC? return=9 " + pic + " " + xx);
                        return 9;
                }
                else
                {
                    // The 'm' is removed from xx only for pictures without 'v'; sign keeps its
                    // added 10 either way.
                    if (pic.IndexOf("v") < 0 && em == 1)//PIC V でない数字項目“m”
                    {
                        xx = xx.Replace("m", "");
                    }
                }
            }

            return flg;
        }

        /// <summary>
        /// Rewrites a line whose tokens are separated by spaces, such as "move a ( i , 2 ) to b".
        /// Subscripts after an array name become Perl brackets through array_set2, and "name {
        /// start : length }" becomes a substr call. Lines that have neither a '(' and ')' pair nor
        /// a '{' and '}' pair return untouched.
        /// </summary>
        public static void array_chk2(ref string sx)
        {
            //配列もあり
            string s1;
            string s2;
            string s3 = "";
            if ((sx.IndexOf("(") < 0 ||
                 sx.IndexOf(")") < 0) &&
                (sx.IndexOf("{") < 0 ||
                 sx.IndexOf("}") < 0)
            ) return;

            //"(" ")"
            if (sx.IndexOf("(") >= 0 && sx.IndexOf(")") >= 0)
            {
                int blo = 0;
                String da = sx;
                Int32 cnt;
                // Each pass rewrites at most one subscript group and then splits the new text
                // again, so later groups are found in the rebuilt line. A pass that rewrites
                // nothing leaves blo at -1 and ends the loop, and because a rewritten group uses
                // '[' and ']', it is never matched again.
                do
                {
                    string[] ss = da.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    cnt = ss.Length;
                    for (Int32 i = 0; i < cnt; i++)
                    {
                        Int32 p2 = -1;
                        Int32 p1 = -1;
                        blo = -1;
                        // A "(" token counts as a subscript only when the token before it is an
                        // Hvar name whose _Ocurs_set is not "0". Parentheses used for grouping and
                        // parentheses after other names stay as they are. The group ends at the
                        // next ")" token, and the search ends without a match if another "(" comes
                        // first.
                        if (i - 1 >= 0 && ss[i] == "(")
                        {
                            p1 = i;
                            bool val = Hvarsh(ss[i - 1], ref s3);
                            if (val == true && _Ocurs_set != "0")//配列
                            {
                                for (Int32 j = i + 1; j < cnt; j++)
                                {
                                    if (ss[j] == "(")
                                    {
                                        break;
                                    }
                                    if (ss[j] == ")")
                                    {
                                        p2 = j;
                                        break;
                                    }
                                }

                                if (p1 > 0 && p2 > 0)
                                {
                                    s3 = ""; s2 = ""; s1 = "";
                                    // s1 is everything up to the array name, s2 the parenthesised
                                    // group and s3 the rest. With a having one ':' in its
                                    // _Ocurs_set and i an Hvar name, "move a ( i , 2 ) to b"
                                    // becomes "move a[i-1][1] to b", because array_set2 returns
                                    // "[i-1,1]".
                                    s1 = String.Join(" ", ss, 0, p1 - 1 + 1);
                                    s2 = String.Join(" ", ss, p1, p2 - p1 + 1);
                                    if (p2 < (cnt - 1))
                                    {
                                        s3 = String.Join(" ", ss, p2 + 1, (cnt - 1) - (p2 + 1) + 1);
                                    }

                                    // _Ocurs_set is passed as a value because array_set2 calls
                                    // Hvarsh on the subscript tokens, which overwrites the shared
                                    // field.
                                    array_set2(_Ocurs_set, ref s2);
                                    // The commas inside the subscript turn into chained Perl
                                    // subscripts, for example "[i-1,j-1]" becomes "[i-1][j-1]".
                                    s2 = s2.Replace(",", "][");
                                    da = s1 + s2 + " " + s3;
                                    blo = i;
                                    break;
                                }
                            }
                        }
                    }//i

                } while (blo >= 0);
                      
                sx = da;
            }


            //"{" "}"
            if (sx.IndexOf("{") >= 0 && sx.IndexOf("}") >= 0)
            {
                string[] ss = sx.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Int32 cnt = ss.Length;

                string s4 = "";
                Int32 p2 = -1;

                // "x { 3 : 2 }" becomes "substr(x,3-1,2)" here. ":" is replaced by "-1," to turn
                // the 1-based COBOL start into a 0-based offset. When the length is left out, as
                // in "{ 3 : }", ":" becomes "-1" alone and substr runs to the end of the string.
                for (Int32 i = 0; i < cnt; i++)
                {
                    if (ss[i] == "{")
                    {
                        // Every token from "{" through "}" is moved into s4 and blanked, so the
                        // joined line keeps extra spaces where they stood, and the name before "{"
                        // receives the whole substr call.
                        ss[i] = "";
                        s4 = ""; p2 = -1;
                        for (Int32 j = i + 1; j < cnt; j++)
                        {
                            if (ss[j] == ":")
                            {
                                if (j + 1 < cnt && ss[j + 1] == "}")
                                {
                                    ss[j] = "-1";
                                }
                                else
                                {
                                    ss[j] = "-1,";
                                }
                            }

                            if (ss[j] == "}")
                            {
                                ss[j] = ")";
                                p2 = j;
                            }
                            s4 += ss[j];
                            ss[j] = "";

                            if (p2 > 0) break;
                        }

                        ss[i - 1] = "substr(" + ss[i - 1] + "," + s4;//len=-1=最後まで
                    }

                }

                sx = String.Join(" ", ss);
            }


        }

        /// <summary>
        /// True when every character after an optional leading '+' is a digit 0 to 9: "+12" and
        /// "12" pass, while "-12" and "1.5" do not.
        /// </summary>
        public static bool IsDigitString(string xx)
        {
            bool flg = true;
            int kihon;
            if (xx[0] == '+')
            {
                kihon = 1;
            }
            else
            {
                kihon = 0;
            }

            for (int i = kihon; i < xx.Length; i++)
            {
                if (xx[i] < '0' || xx[i] > '9')
                {
                    flg = false;
                    break;
                }
            }

            return flg;
        }

        /// <summary>
        /// Converts one subscript group, given with spaced tokens like "( n + 1 )", into Perl
        /// bracket form with each subscript lowered by one for 0-based indexing. When ocurs_set
        /// holds ':' characters, a first phase makes sure the expected commas are present. Every
        /// term is then adjusted: a literal is decremented, "+ k" or "- k" is folded into one
        /// signed constant, and anything else gets "-1" appended. All spaces are removed from the
        /// result.
        /// </summary>
        public static void array_set2(string ocurs_set,ref string sx)//names[p1, p2-1]
        {
            if (sx.IndexOf("(") < 0 || sx.IndexOf(")") < 0)
            {
                    return;
            }

            string sout;
            string s10 = "";
            string w = "";
            Int32 sub_set = 0;

            Int32 sub_max = ocurs_set.Length - ocurs_set.Replace(":", "").Length;

            sout = sx;

            if (sub_max > 0)
            {
                // Only a term that is an Hvar name or a digit string is counted. An existing comma
                // after it counts as a separator, and where two terms meet with none, as in "( i j
                // )", " ," is appended to the first. A term followed by '+' or '-' either skips
                // ahead to a comma three tokens on or gets the comma after its offset, so "( k + 1
                // j )" becomes "k + 1 , j". The scan stops once sub_max separators are seen.
                string[] sdim = sx.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Int32 max = sdim.Length;

                Int32 crs = 0;
                for (Int32 i = 0; i < max; i++)
                {
                    if (sdim[i] != "(" && sdim[i] != ")")
                    {
                        bool wo_rt = Hvarsh(sdim[i], ref w);
                        if (wo_rt == true || IsDigitString(sdim[i]))
                        {
                            if (i + 1 < max && (sdim[i + 1] == "+" || sdim[i + 1] == "-"))
                            {

                                        if (i + 3 < max && sdim[i + 3] == ",")//k+1,
                                        {
                                                sub_set++;
                                                i = i + 3;
                                                crs = crs + 1;
                                        }
                                        else
                                        if (i + 2 < max)
                                        {
                                                sdim[i + 2] = sdim[i + 2] + " ,";
                                                sub_set++;
                                                i = i + 2;
                                        }

                                if (sub_set >= sub_max) break;
                                continue;
                            }
                            else
                            {
                                if (i + 1 < max)
                                {
                                    if (sdim[i + 1] == ",")
                                    {
                                        sub_set++;
                                        i = i + 1;
                                        crs = crs + 1;
                                    }
                                    else
                                    if (Hvarsh(sdim[i + 1], ref w) || IsDigitString(sdim[i + 1]))
                                    {
                                        sdim[i] = sdim[i] + " ,";
                                        sub_set++;
                                    }

                                    if (sub_set >= sub_max) break;
                                }
                            }
                        }
                    }
                }

                // Finding fewer separators than ':' characters ends the process with a console
                // message showing the group and both counts.
                if (sub_set < sub_max)
                {
                    Console.WriteLine("array_set2 ERR! 配列次元？ " +
                       sx + ' ' + sub_max + ' ' + sub_set
                    );
                    Environment.Exit(0);
                }

                sout = String.Join(" ", sdim);

            }//if (sub_max > 0)


            sout = sout.Replace("(", "[");
            sout = sout.Replace(")", "]");

            // Splitting the joined text again makes each appended " ," a token of its own.
            string[] sya = sout.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Int32 nsya = sya.Length;

            //オカレンスしない場合
            if (sub_max == 0)
            {

                // With a single subscript, the last term before "]" is adjusted: "( 3 )" becomes
                // "[2]", "( n )" becomes "[n-1]", "( n + 1 )" becomes "[n+0]" and "( n - 1 )"
                // becomes "[n-2]".
                Int32 v1 = nsya - 1;
                Int32 done = 0;
                if (v1 - 2 >= 0)
                {
                    if (sya[v1 - 2] == "+" || sya[v1 - 2] == "-")
                    {
                        if (IsDigitString(sya[v1 - 1]))
                        {
                            s10 = sya[v1 - 2] + sya[v1 - 1];
                            Int32 sxx = Int32.Parse(s10);
                            sxx = sxx - 1;
                            // A zero or positive result keeps an explicit '+', so "n + 1" yields
                            // "n+0" and not "n0".
                            if (sxx >= 0)  //+0か
                            {
                                s10 = "+" + sxx;
                            }
                            else
                            {
                                s10 = "" + sxx;
                            }
                            sya[v1 - 1] = s10;
                            sya[v1 - 2] = " ";
                            done = 1;
                        }
                    }
                }

                if (done == 0)
                {
                    if (v1 - 1 >= 0 && IsDigitString(sya[v1 - 1]))
                    {
                        Int32 sxx = Int32.Parse(sya[v1 - 1]);
                        sxx = sxx - 1;
                        s10 = "" + sxx;
                        sya[v1 - 1] = s10;
                    }
                    else
                    {
                        // A name or expression term gets "-1" appended as text, leaving the
                        // arithmetic to Perl.
                        sya[v1 - 1] = sya[v1 - 1] + "-1";//n but perl set
                    }
                }
            }
            else
            //オカレンスしている場合
            {
                //p1
                Int32 v1 = nsya - 1;
                // The last term before "]" is adjusted as in the single-subscript case; the loop
                // below handles the term before each comma.
                Int32 done = 0;
                if (v1 - 2 >= 0)
                {
                    if (sya[v1 - 2] == "+" || sya[v1 - 2] == "-")
                    {
                        if (IsDigitString(sya[v1 - 1]))
                        {
                            s10 = sya[v1 - 2] + sya[v1 - 1];
                            Int32 sxx = Int32.Parse(s10);
                            sxx = sxx - 1;
                            if (sxx >= 0)  //+0か
                            {
                                s10 = "+" + sxx;
                            }
                            else
                            {
                                s10 = "" + sxx;
                            }
                            sya[v1 - 1] = s10;
                            sya[v1 - 2] = " ";
                            done = 1;
                        }
                    }
                }

                if (done == 0)
                {
                    if (v1 - 1 >= 0 && IsDigitString(sya[v1 - 1]))
                    {
                        Int32 sxx = Int32.Parse(sya[v1 - 1]);
                        sxx = sxx - 1;
                        s10 = "" + sxx;
                        sya[v1 - 1] = s10;
                    }
                    else
                    {
                        sya[v1 - 1] = sya[v1 - 1] + "-1";//n but perl set
                    }
                }

                // The term before each comma gets the same adjustment, for at most sub_max commas,
                // so "[ i , 2 ]" ends as "[i-1,1]" after joining.
                Int32 cnt2 = 0;
                for (Int32 i = 1; i < nsya; i++)
                {
                    if (sya[i] == ",")
                    {
                        Int32 done2 = 0;
                        if (i - 2 >= 0)
                        {
                            if (sya[i - 2] == "+" || sya[i - 2] == "-")
                            {
                                if (IsDigitString(sya[i - 1]))
                                {
                                    s10 = sya[i - 2] + sya[i - 1];
                                    Int32 sxx = Int32.Parse(s10);
                                    sxx = sxx - 1;

                                    if (sxx >= 0)  //+0か
                                    {
                                        s10 = "+" + sxx;
                                    }
                                    else
                                    {
                                        s10 = "" + sxx;
                                    }
                                    sya[i - 1] = s10;
                                    sya[i - 2] = " ";
                                    done2 = 1;
                                }
                            }
                        }

                        if (done2 == 0)
                        {
                            if (IsDigitString(sya[i - 1]))
                            {
                                Int32 sxx = Int32.Parse(sya[i - 1]);
                                sxx = sxx - 1;
                                s10 = "" + sxx;
                                sya[i - 1] = s10;
                            }
                            else
                            {
                                sya[i - 1] = sya[i - 1] + "-1";//n but perl set
                            }
                        }

                        cnt2 = cnt2 + 1;
                        if (cnt2 >= sub_max) break;
                    }
                }

            }

            sout = String.Join(" ", sya);
            
            // Removing every space joins the adjusted pieces, and the " " tokens left where a sign
            // was folded disappear with it.
            sout = sout.Replace("[ ", "[");
            sout = sout.Replace(" ]", "]");
            sout = sout.Replace(" , ", ",");
            sout = sout.Replace(" ", "");

            sx = sout;
        }

        /// <summary>
        /// Performs the same subscript conversion by string replacement. It closes up the spaced
        /// group, turns each remaining space into a comma, and ends the process when the count of
        /// commas at bracket depth 1 differs from the count of ':' characters in ocurs_set. It then
        /// walks the tokens from right to left and lowers the term before each ']' or ',' at depth
        /// 1, so "( i j )" with one ':' becomes "[i-1,j-1]".
        /// </summary>
        public static void array_set2_old(string ocurs_set,ref string sx)
        {
            if (sx.IndexOf("(") < 0 ||  sx.IndexOf(")") < 0)
            {
                    return;
            }

            string sx2;
            string wi;
            Int32 cnt;
            Int32 cnt1;
            Int32 bra;
            Int32 cnt2;
            Int32 ocset = ocurs_set.Length - ocurs_set.Replace(":", "").Length;


            sx2 = sx;

            sx2 = sx2.Replace("( ", "[");
            sx2 = sx2.Replace(" )", "]");

            sx2 = sx2.Replace(" , ", ",");
            sx2 = sx2.Replace(" + ", "+");
            sx2 = sx2.Replace(" - ", "-");
            sx2 = sx2.Replace(" [", "[");
            sx2 = sx2.Replace("] ", "]");

            // With the operator spaces closed up, any space left separates two subscripts, so it
            // becomes a comma.
            sx2 = sx2.Replace(" ", ",");
               

            cnt = 0;
            bra = 0;
            for (Int32 i = 0; i < sx2.Length; i++)
            {
                if (sx2[i] == '[') bra = bra + 1;
                else
                if (sx2[i] == ']') bra = bra - 1;
                else
                if (bra == 1 && sx2[i] == ',')
                {
                    cnt++;
                }
            }

            if (cnt != ocset)
            {
                Console.WriteLine("array_set2 配列次元？ ERR! " + 
                   sx2 + ' ' + ocset + ' ' + cnt
                );
                Environment.Exit(0);
            }


            // Respacing splits brackets, commas and signs into separate tokens again for the
            // backward walk.
            sx2 = sx2.Replace("[", "[ ");
            sx2 = sx2.Replace("]", " ]");
            sx2 = sx2.Replace(",", " , ");
            sx2 = sx2.Replace("+", " + ");
            sx2 = sx2.Replace("-", " - ");

            string[] s2 = sx2.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            cnt1 = s2.Length;
            bra = 0;
            cnt2 = 0;

            for (Int32 i = cnt1 - 1; i >= 0; i--)
            {
                if (s2[i] == "]") bra++;
        
                if (s2[i] == "[" || s2[i].IndexOf("[") >= 0) bra--;

                if (bra == 1)
                {
                    if (s2[i] == "]" || s2[i] == ",")
                    {
                        //a-1
                        if (i - 2 >= 0)
                        {
                            if (s2[i - 2] == "+" || s2[i - 2] == "-")
                            {
                                if (IsDigitString(s2[i - 1]))
                                {
                                    wi = s2[i - 2] + s2[i - 1];
                                    Int32 b = Int32.Parse(wi);
                                    b = b - 1;
                                    if (b >= 0)  //+0か
                                    {
                                        wi = "+" + b;
                                    }
                                    else
                                    {
                                        wi = "" + b;
                                    }
                                    s2[i - 1] = wi;
                                    s2[i - 2] = " ";
                                    cnt2++;
                                    continue;
                                }
                            }
                        }

                        if (IsDigitString(s2[i - 1]))
                        {
                            Int32 b = Int32.Parse(s2[i - 1]);
                            b = b - 1;
                            wi = "" + b;
                            s2[i - 1] = wi;
                            cnt2++;
                        }
                        else
                        {
                            s2[i - 1] = s2[i - 1] + "-1";//n but perl set
                            cnt2++;
                        }

                    }
                }
            }

            // A difference between these counts only prints a message; the converted text is still
            // returned.
            if (cnt != cnt2)
            {
                Console.WriteLine("array_set2 ER? [n,m][n-1,m-1]..[-1]の数？? ci=" +
                                   cnt + " cnt=" + cnt2
                );
            }


            wi = String.Join(" ", s2);
            wi = wi.Replace("[ ", "[");
            wi = wi.Replace(" ]", "]");
            wi = wi.Replace(" , ", ",");
            wi = wi.Replace(" ", "");
            sx = wi;
        } 

        /// <summary>
        /// Stores a "^?" record as Hsele2[name] = second word; a repeated name replaces the earlier
        /// value.
        /// </summary>
        public static void perl_select_file2(string sx)
        {
            sx = sx.Remove(0, 2);//^?除去
            string[] sx2 = sx.Split(' ');//name filename

            Hsele2[sx2[0]] = sx2[1];
        }

        /// <summary>
        /// Stores a "^*" record as Hsele[name] = second word; a repeated name replaces the earlier
        /// value.
        /// </summary>
        public static void perl_select_file(string sx)
        {
            sx = sx.Remove(0, 2);//^*除去
            string[] sx2 = sx.Split(' ');//name filename

            Hsele[sx2[0]] = sx2[1];
        }

        /// <summary>
        /// Registers a "^_" record. The first space-separated word is the name and the second is
        /// the value, cut at the first "_^" when the line contains one, so "^_a X_^Y" stores "X"
        /// under "a". Words after the second are not kept, and Hvarsh later splits the value on
        /// '|'. A repeated name ends the process.
        /// </summary>
        public static void perl_var_val(string sx)
        {
            sx = sx.Remove(0, 2);  //_*除去
            string[] sx2; //変数 生値
            sx2 = sx.Split(' ');
            string key;
            string val;

            key = sx2[0];
            val = "";

            if (sx.IndexOf("_^") >= 0)
            {
                string[] sb;
                string[] sc;
                sb = new string[] { "_^" };
                sc = sx2[1].Split(sb, StringSplitOptions.None);
                val = sc[0];
            }
            else
            {
                val = sx2[1];
            }

            if (Hvar.ContainsKey(key))
            {
                Console.WriteLine("perl_var_val Hvar ＶＡＲすでにあります。？ " + key);
                Environment.Exit(0);
            }

            Hvar[key] = val;
            // The name is also appended to Avar, which keeps the registration order.
            Avar[Avar_ix++] = key;
        }

        /// <summary>
        /// Registers a "^/" index name with a constant Hvar record so that Hvarsh finds it, and
        /// keeps the second word in Hindex. The record's sixth field is "0", so array_chk2 never
        /// treats an index name as an array, and its last three fields parse as integers in Hvarsh.
        /// A name already in Hvar ends the process.
        /// </summary>
        public static void perl_index_var(string sx)
        {
            sx = sx.Remove(0, 2);//^/除去
            string[] sx2 = sx.Split(' ');//varname index varname

            string key = sx2[0];
            if (Hvar.ContainsKey(key))
            {
                Console.WriteLine("perl_index_var Hvar ＶＡＲすでにあります。？ " + key);
                Environment.Exit(0);
            }

            Hvar[key] = "79|9(9)|0|0|+|0|0|9|0";//欠損用

            Hindex[key] = sx2[1];
            Avar[Avar_ix++] = key;
        }

        /// <summary>
        /// Stores the second word of a "^!" record in Hascend under the name; a repeated name ends
        /// the process.
        /// </summary>
        public static void perl_ascend_var(string sx)
        {
            sx = sx.Remove(0, 2);//^!除去
            string[] sx2 = sx.Split(' ');//varname ON FD

            string key = sx2[0];
            if (Hascend.ContainsKey(key))
            {
                Console.WriteLine("perl_ascend_var Hascend ＶＡＲすでにあります。？ " + key);
                Environment.Exit(0);
            }

            Hascend[key] = sx2[1];
        }

        /// <summary>
        /// Stores the second word of a "^:" record in Hchild under the name; a repeated name ends
        /// the process.
        /// </summary>
        public static void perl_child_list(string sx)
        {
            sx = sx.Remove(0, 2);//^:除去
            string[] sx2 = sx.Split(' ');//varname val

            string key = sx2[0];
            if (Hchild.ContainsKey(key))
            {
                Console.WriteLine("perl_child_list Hchild ＶＡＲすでにあります。？ " + key);
                Environment.Exit(0);
            }

            Hchild[key] = sx2[1];
        }

        /// <summary>
        /// Writes the final output to file through the writer matching Out_F; with any other value
        /// nothing is written.
        /// </summary>
        public static void Ftext(string file, string kbn)
        {
            if (Out_F == "file")
            {
                Ftext_f(file, kbn);
            }
            else
            if (Out_F == "hash")
            {
                Ftext_h(file, kbn);
            }
        }

        /// <summary>
        /// Closes the work-file writer first so buffered lines reach disk, then copies every
        /// non-empty line of Out_F_file to file, overwriting it. The empty lines include those
        /// produced when Fwrite_f added a newline to text that already ended in one.
        /// </summary>
        public static void Ftext_f(string file, string kbn)
        {
            //出力ファイル編成
            if (Out_F_open == 1)
            {
                Out_F_sw.Close();
                Out_F_open = 0;
            }

            StreamWriter sw2 = new StreamWriter(
                                    file,
                                    false,	//上書き
                                    Encoding.GetEncoding("Shift_JIS"));

            StreamReader sr = new StreamReader(
                                        Out_F_file,
                                        Encoding.GetEncoding("Shift_JIS"));
            string s;
            while ((s = sr.ReadLine()) != null)
            {
                if (s != "")
                {
                    sw2.WriteLine(s);
                }
            }
            sr.Close();
            sw2.Close();

        }

        /// <summary>
        /// Builds the target in three steps. First the raw text of Hout entries 0 to pd.Pcnt-1,
        /// followed by Hout3, is written to file. That file is then read back line by line into
        /// "cobtoc_wot.txt" with a Perl header and new indentation, and finally the temporary file
        /// is copied over file and deleted. Entries are written with Write, not WriteLine, so each
        /// one supplies its own line ends.
        /// </summary>
        public static void Ftext_h(string file, string kbn)
        {
            //出力ファイル編成
            StreamWriter sw2 = new StreamWriter(
                                    file,
                                    false,	//上書き
                                    Encoding.GetEncoding("Shift_JIS"));

            for (Int32 ix = 0; ix < pd.Pcnt; ix++)
            {
                // A missing key casts to null, which passes the != "" test and writes nothing.
                string s = (string)Hout[ix];
                if (s != "")
                {
                    sw2.Write(s);
                }
            }

            //★sec and para
            for (Int32 ix = 0; ix < Hout3ix; ix++)
            {
                string s = (string)Hout3[ix];
                if (s != "")
                {
                    sw2.Write(s);
                }
            }

            sw2.Close();

            //●
            //{}対応用
            //
            StreamReader sr = new StreamReader(
                                        file,
                                        Encoding.GetEncoding("Shift_JIS"));

            StreamWriter wr = new StreamWriter(
                                        "cobtoc_wot.txt",
                                        false,
                                        Encoding.GetEncoding("Shift_JIS"));

            string s11 = "#!/usr/bin/perl";
            wr.WriteLine(s11);
            s11 = "###################################################################";
            wr.WriteLine(s11);
            s11 = "###################################################################";
            wr.WriteLine(s11);
            s11 = "# " + file;
            wr.WriteLine(s11);
            s11 = "###################################################################";
            wr.WriteLine(s11);
            s11 = "use Set_Var_Obj;";
            wr.WriteLine(s11);
            s11 = "use C_B;";
            wr.WriteLine(s11);

            // For "prog.pl" the header requires 'prog_dd.pl'; every ".pl" in the name is removed
            // before "_dd.pl" is appended.
            string file3 = file;
            file3 = file3.Replace(".pl", "");
            file3 = file3 + "_dd.pl";

            s11 = "require '" + file3 + "';\r\n";
            wr.WriteLine(s11);

            Int32 kabei = 0;
            string spa = "";
            Int32 i2 = 0;
            while ((s11 = sr.ReadLine()) != null)
            {
                // "//" lines become Perl comments: the two slashes are dropped and '#' is added if
                // the rest does not start with one, so "//note" becomes "#note".
                if (s11[0] == '/' && s11[1] == '/')
                {
                    s11 = s11.Remove(0, 2);
                    if (s11[0] != '#') s11 = '#' + s11;
                    wr.WriteLine(s11);
                    continue;
                }

                // A function header is turned into a Perl sub and stripped of leading spaces, so
                // "static void _main() {" becomes "sub _main {".
                if (s11.IndexOf("static void") >= 0)
                {
                    s11 = s11.Replace("static void", "sub");
                    s11 = s11.Replace("()", "");
                    s11 = s11.TrimStart();
                    wr.WriteLine(s11);
                    continue;
                }

                string s22 = s11;
                s22 = s22.TrimStart();
                // Label lines "_name:" are written without indent. When two label lines follow
                // each other, "   my $Dummy;" is put on a line before the second, so no label is
                // directly followed by another. i2 records whether the previous line written was a
                // label.
                if (s22[0] == '_' && s22.IndexOf(":") >= 0)
                {
                    if (i2 == 1) s22 = "   my $Dummy;\r\n" + s22;
                    s11 = s22; wr.WriteLine(s11);
                    i2 = 1;
                    continue;
                }
                else
                {
                    i2 = 0;
                    // The "int exit; //exit" line written by proc_para becomes "   #exit".
                    if (s22[0] == 'i' && s22.IndexOf("//exit") >= 0)
                    {
                        s22 = "   #exit";
                        s11 = s22;
                        wr.WriteLine(s11);
                        continue;
                    }
                    else
                    {
                        // Indentation follows braces at three spaces per level. A line containing
                        // "}" is written one level out, a line containing "{" indents the lines
                        // after it, and the level never goes below 0. "} else {" is thus written
                        // at the outer level and leaves the level unchanged. Each line is trimmed
                        // on the left before its indent is added.
                        if (s11.IndexOf("}") >= 0) kabei--;
                        if (kabei <= 0)
                        {
                            kabei = 0;
                            spa = "";
                        }
                        else
                        {
                            spa = "";
                            spa = spa.PadLeft(3 * kabei, ' ');
                        }
                        s11 = s11.TrimStart();
                        s11 = spa + s11;
                        wr.WriteLine(s11);
                        if (s11.IndexOf("{") >= 0) kabei++;
                        continue;
                    }
                }
            }//While

            wr.Close();
            sr.Close();

            //
            StreamReader sr2 = new StreamReader(
                                        "cobtoc_wot.txt",
                                        Encoding.GetEncoding("Shift_JIS"));

            StreamWriter wr2 = new StreamWriter(
                                        file,
                                        false,
                                        Encoding.GetEncoding("Shift_JIS"));

            while ((s11 = sr2.ReadLine()) != null)
            {
                wr2.WriteLine(s11);
            }

            wr2.Close();
            sr2.Close();

            // After this only file remains; the temporary name is constant, so every call
            // overwrites the same file.
            System.IO.File.Delete("cobtoc_wot.txt");

        }

        /// <summary>
        /// Returns the stored line at index ix from Hout through sx. With Out_F "mysql", sx is left
        /// unchanged, and with "file" the process ends, since file mode writes to the work file and
        /// keeps no lines in Hout.
        /// </summary>
        public static void Fread(String kbn, Int32 ix, ref string sx)
        {
            if (Out_F == "file")
            {
                Console.WriteLine("Fread ERR! " + sx);
                Environment.Exit(0);
            }
            else
            if (Out_F == "mysql")
            {
                    return;
            }

            sx = (string)Hout[ix];
        }                   

        /// <summary>
        /// ix is an index as returned by Fwrite_h; replacing that entry changes what Ftext_h writes
        /// later, since nothing from Hout reaches disk before Ftext_h runs.
        /// </summary>
        public static void Frewrite(String kbn, Int32 ix, string sx)
        {
            if (Out_F == "file")
            {
                Console.WriteLine("Frewrite ERR! " + sx);
                Environment.Exit(0);
            }
            else
            if (Out_F == "mysql")
            {
                    return;
            }

            Hout[ix] = sx;
        }

        /// <summary>
        /// Returns the Hout index of the new line in hash mode, 1 in file mode and 0 for any other
        /// Out_F; proc_para stores this value as the label position.
        /// </summary>
        public static Int32 Fwrite(String kbn, String kbn2, string sx)
        {
            Int32 rt = 0;

            if (Out_F == "file")
            {
                rt = Fwrite_f(kbn, kbn2, sx);
                return rt;
            }
            else
            if (Out_F == "hash")
            {
                rt = Fwrite_h(kbn, kbn2, sx);
                return rt;
            }

            return rt;
        }

        /// <summary>
        /// Opens the work file on first use, overwriting it. It then escapes each '"' as '\"',
        /// turns every '~' into a space and writes the text followed by a newline.
        /// </summary>
        public static Int32 Fwrite_f(String kbn, String kbn2, string sx)
        {
            if (Out_F_open == 0)
            {
                Out_F_sw = new StreamWriter(
                                        Out_F_file,
                                        false,	//上書き
                                        Encoding.GetEncoding("Shift_JIS"));
                Out_F_open = 1;
            }

            if (sx.IndexOf("\"") >= 0)
            {
                sx = sx.Replace("\"", "\\\"");
            }
 
            if (sx.IndexOf("~") >= 0)
            {
                sx = sx.Replace("~", " ");
            }



            // Text that already ends in "\r\n" gets a second line end here, which leaves an empty
            // line that Ftext_f drops.
            Out_F_sw.Write(sx + Out_F_sw.NewLine);

            return 1;
        }

        public static Int32 Fwrite_h(String kbn, String kbn2, string sx)
        {
            Int32 i1;

            if (sx.IndexOf("~") >= 0)
            {
                sx = sx.Replace("~", " ");
            }

            i1 = pd.Pcnt;
            Hout[pd.Pcnt] = sx;
            pd.Pcnt++;

            return i1;
        }

        /// <summary>
        /// Looks up a variable by name and unpacks its Hvar record into the shared fields. A
        /// leading '$' is dropped, and anything from the first '[' on is ignored when the key also
        /// holds ']', so "$a[i-1]" finds "a". On a miss it returns false with the fields reset to
        /// "" and -1 and val untouched. On a hit val gets the whole record, and the last three
        /// fields are parsed with Int32.Parse, which throws on a non-integer.
        /// </summary>
        public static Boolean Hvarsh(String key, ref String val)
        {
            string key0 = key;

            _Ocurs_set = "";
            ParentItem = "";
            _Ocurs = "";
            _Redf = "";
            PictureClause = "";
            DataLevel = "";

            DecimalPlaces = -1;
            _Keta = -1;
            _Offs = -1;

            if (key[0] == '$')
            {
                key = key.Remove(0, 1);
                key0 = key;
            }

            if (key.IndexOf("[") >= 0 && key.IndexOf("]") >= 0) 
            {
                string[] ss = key.Split(new char[] { '[' }, StringSplitOptions.RemoveEmptyEntries);
                key0 = ss[0];//配列除去？
            }


            if (Hvar.ContainsKey(key0) == false)
            {
                return false;
            }

            val = (string)Hvar[key0];

            string[] s;
            s = val.Split('|');

            DataLevel = s[0];
            PictureClause = s[1];
            _Redf = s[2];
            _Ocurs = s[3];
            ParentItem = s[4];
            _Ocurs_set = s[5];
            _Offs = Int32.Parse(s[6]);
            _Keta = Int32.Parse(s[7]);
            DecimalPlaces = Int32.Parse(s[8]);

            return true;
        }
    }
}
