/*
 * Turns the path text of pesx data into a packed stitch buffer plus the positions where each
 * shape's color begins. ConvertEmb reads path numbers, scaled by 10, into one flat array of
 * alternating x and y deltas. While reading, it inserts lock-stitch placeholders at the start,
 * before long jumps, around short feeds and possibly after the last shape, and records each spot
 * in position arrays. Three later passes aim those placeholders along nearby stitches with length
 * 8. The deltas are then summed into absolute points and packed four bytes per stitch, with feed,
 * cut, color and end flags in the low bits.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ScanCanvas.Figure.Svg.DataTypes;


namespace TelmeVo.Core.Models.Utils
{
    /// <summary>
    /// 縫込機用情報
    /// </summary>
    public struct StitchInfomation
    {
        /// <summary>
        ///　縫い目配置情報
        /// </summary>
        public byte[] Buffer { get; private set; }

        /// <summary>
        /// 刺繍色番号情報
        /// </summary>
        public uint[] ColorNums { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="colorNums"></param>
        public StitchInfomation(byte[] buffer, uint[] colorNums)
        {
            // The arrays are stored by reference, so later changes the caller makes to them show
            // through Buffer and ColorNums.
            this.Buffer = buffer;
            this.ColorNums = colorNums;
        }
    }

    /// <summary>
    /// Holds only constants and static methods. Every buffer and counter is local to ConvertEmb, so
    /// separate calls share no state.
    /// </summary>
    public class PesxToPen
    {
        // 止め縫いや送りの情報を格納する最大サイズ
        private const int TOMESTITCH_CHECK_LENGTH = 2;

        // 止め縫いのデータ数
        private const int TOMENUI_LENGTH = 8;

        // 最後の刺し目判定用 止め縫いのデータ数
        private const int TOMENUI_LENGTH_LAST_STITCH = 20;

        // 送りの最小長さ
        private const int FEED_LENGTH = 50;

        // 最初の刺し目のステッチ数
        private const int FIRST_STICH_COUNT = 2;

        // 止め縫いの刺し目分
        private const int NUIHAJIME_TOMENUI = 8;

        // 送りの座標修正
        private const int FEED_TOMENUI = 3;

        // 直線の特異点が高精度に取れているか判定するための配列の4要素 * 2つを参照
        private const int VECTOR_CHECK_LIMIT = 5;

        // 送りを戻す際の修正
        private const int MOVEBACK_FEED_DATA = 5;

        // 直前のTOME位置のためのX座標の格納場所
        private const int PREVTOME_AXIS_X = 6;

        // 直前のTOME位置のためのY座標の格納場所
        private const int PREVTOME_AXIS_Y = 5;

        // 送りの配置場所判定用
        private const int FEED_DATA = 1;

        // カットの配置場所判定用
        private const int CUT_DATA = 2;

        // 糸色変えの判定用
        private const int COLOR_END = 3;

        // データ終端の判定用
        private const int DATA_END = 5;

        private static double Hypot(double x, double y)
        {
            return Math.Sqrt(x * x + y * y);
        }

        private static int Distance(float x, float y)
        {
            // Each component is rounded with Math.Round's default to-even rule, then the length is
            // truncated. (3.4, 4.4) becomes (3, 4) and gives 5; (0.5, 2.5) becomes (0, 2) and
            // gives 2.
            return (int)Hypot(Math.Round(x), Math.Round(y));
        }

        /// <summary>
        /// ダブルクオートで囲まれた最初の文字列を抽出する
        /// </summary>
        /// <param name="str"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        private static string ExtractNextDoubleQuotation(string str, int startIndex)
        {
            // firstIndex lands just past the first quote at or after startIndex. The closing quote
            // is searched for from one character further on, so the returned value spans at least
            // one character. For the text width="12" searched from the start of width, the result
            // is 12.
            int firstIndex = str.IndexOf('\"', startIndex) + 1;
            int lastIndex = str.IndexOf('\"', firstIndex + 1);

            return str[firstIndex..lastIndex];
        }

        /// <summary>
        /// .embからpenの手前までの変換作成
        /// </summary>
        /// <param name="pesx">変換したい元のpesx</param>
        public static StitchInfomation ConvertEmb(string pesx)
        {
            // 図形のサイズの読み込み
            int xPos = 0, yPos = 0;

            // The first width and height values in the text are converted by SvgUnitConverter,
            // multiplied by 5 (half the factor of 10 later applied to path numbers) and floored.
            // The results are subtracted from the first point when absolute coordinates are built.
            xPos = (int)Math.Floor(SvgUnitConverter.ConvertFrom(ExtractNextDoubleQuotation(pesx, pesx.IndexOf("width"))).Value * 5);
            yPos = (int)Math.Floor(SvgUnitConverter.ConvertFrom(ExtractNextDoubleQuotation(pesx, pesx.IndexOf("height"))).Value * 5);

            // シェイプ数。パスの数で決める
            int shapeNum;

            // The shape count is the number of times the substring path occurs anywhere in the
            // text. The main loop below counts the same occurrences down to tell which path is
            // last.
            shapeNum = Regex.Matches(pesx, "path").Count;

            // Flat working buffer of path values times 10. Even indexes hold x and odd indexes
            // hold y; the first pair is the starting point and every later pair is a delta from
            // the previous point. Lock placeholders are written into it in place as parsing goes.
            float[] Pesx_rowdata = new float[240000];

            // Writes the 8-value start-lock placeholder +0.4, +0.4, -0.4, -0.4, +0.4, +0.4, -0.4,
            // -0.4 from counter on. counter is a copy, so callers advance pen_originalpos by
            // NUIHAJIME_TOMENUI themselves. The values are replaced by a length-8 direction later
            // when the lock sits at a recorded feed end.
            void Nuihajime_TomeDataPlus(uint counter)
            {
                for (int i = 0; i < NUIHAJIME_TOMENUI; i++)
                {
                    if (i % 4 == 0 || i % 4 == 1)
                    {
                        Pesx_rowdata[counter] = 0.4f;
                        counter++;
                    }
                    else
                    {
                        Pesx_rowdata[counter] = -0.4f;
                        counter++;
                    }
                }
            }

            // 止め縫いの位置
            uint[] stitchStart = new uint[1000];

            // 縫い始めの止め縫いの位置
            uint[] doudo = new uint[1000];

            // 送り直前の止め縫いの位置
            uint[] cTomeStart = new uint[1000];

            // Absolute x and y for each stitch pair, filled from Pesx_rowdata only after all lock
            // directions are set; values are truncated to short.
            short[,] penRowdata = new short[100000, 2];

            // 送りの終端
            uint[] aFeedEnd = new uint[1000];

            // 糸色変えの位置
            uint[] nuihajimeStart = new uint[1000];

            // カットの位置
            uint[] bTomeStart = new uint[1000];

            // Check_flag is set when a new path begins, or at the first l while only the start
            // point is stored; while it is set, the next lock insertion moves the last recorded
            // color start onto itself. Flag_RoadA marks that a further path has begun and
            // postpones the lock check until that path's first pair is complete. syukuflag is set
            // when one of the two pairs before the newest pair is at least 8 long.
            bool Check_flag = false,
            Flag_RoadA = false,
            syukuflag = false;

            // MCount counts m tokens across the whole text and is never reset between paths;
            // numbers are stored only while it is even. newIndex counts down the numbers still to
            // skip after an l.
            int MCount = 0,
            newIndex = 0;

            // matcNum marks that the next stored pair is the first one after an l, so it goes
            // through the feed handling below instead of being stored as an ordinary stitch.
            bool matcNum = false;

            // pathMotoCnt counts zero values seen in that first pair.
            int pathMotoCnt = 0;

            // xquipmentFlag with EquipmentFlag defers a lock check after a short jump. Stage 1
            // waits for the jump pair's y value; stage 2 waits for the y value of the pair after
            // it.
            bool xquipmentFlag = false;

            int EquipmentFlag = 0;

            // pen_originalpos is the write cursor into Pesx_rowdata, and each counter is the
            // number of entries used in its position array. Several spots do count--, write,
            // count++, which overwrites the most recent entry rather than adding one.
            uint pen_originalpos = 0,
            tomecnt = 0,
            feedCnt = 0,
            pathCCnt = 0,
            pathBCnt = 0,
            cTomecnt = 0,
            Start_Stitchcnt = 0;

            // 最後の止め縫い判断用
            uint maxIndex = 0,
            lastTomecnt = 0,
            lastCTomecnt = 0,
            lastFeedCnt = 0,
            lastPathCCnt = 0,
            lastPathBCnt = 0;

            // Counts down once per path occurrence. Reaching 0 marks the last path, whose end gets
            // the closing checks and stops the loop.
            int remainingShapes = shapeNum;
            int nuhaji = 0;

            while ((nuhaji = pesx.IndexOf("path", nuhaji)) != -1)
            {
                // Skips past the matched word; the quoted value that follows is split on spaces
                // into path tokens.
                nuhaji += 4;
                remainingShapes--;

                // pathのダブルクオートで囲まれた部分をスペースで分割する
                foreach (string str in ExtractNextDoubleQuotation(pesx, nuhaji).Split(" ", StringSplitOptions.RemoveEmptyEntries))
                {
                    if (str == "m")
                    {
                        // An m also clears Flag_RoadA.
                        MCount++;
                        Flag_RoadA = false;
                    }
                    else if (str == "l")
                    {
                        if (Flag_RoadA)
                        {
                            // For a path that follows another, the l only sets up the skip; the
                            // lock check runs further down, after that path's first pair.
                            newIndex = 3;
                        }
                        else
                        {
                            syukuflag = false;
                            // newIndex = 3 drops the first two numbers after l and stores from the
                            // third on. For l a b c d, a and b are skipped and c and d are stored.
                            newIndex = 3;
                            matcNum = true;

                            // With only the starting point stored (pen_originalpos at most 2)
                            // nothing can be checked yet, so Check_flag is set instead.
                            if (pen_originalpos > 2)
                            {
                                for (int i = 0; i < 2; i++)
                                {
                                    // Tests the two pairs before the newest one, at
                                    // pen_originalpos -4/-3 and -6/-5, for a length of 8 or more
                                    // (0.8 input units at the ×10 scale).
                                    if (Distance(Pesx_rowdata[pen_originalpos - 4 - (i * 2)], Pesx_rowdata[pen_originalpos - 3 - (i * 2)]) >= 8)
                                    {
                                        syukuflag = true;
                                        break;
                                    }
                                }

                                // lengthA is the length of the newest pair, the jump about to be
                                // followed.
                                int lengthA = Distance(Pesx_rowdata[pen_originalpos - 2], Pesx_rowdata[pen_originalpos - 1]);

                                if (Check_flag)
                                {
                                    float Xcolorend = Pesx_rowdata[pen_originalpos - 2];
                                    float Ycolorend = Pesx_rowdata[pen_originalpos - 1];

                                    // Inserts an end-lock placeholder before the newest pair: the
                                    // pair is saved, four zeros go where it stood, and it is
                                    // written back after them. Example: at pen_originalpos 50 the
                                    // pair at 48–49 is saved, zeros fill 48–51, stitchStart gets
                                    // 52 and the pair returns at 52–53.
                                    pen_originalpos -= 2;

                                    for (int m = 0; m <= 3; m++)
                                    {
                                        Pesx_rowdata[pen_originalpos] = 0;
                                        pen_originalpos++;
                                    }

                                    stitchStart[tomecnt] = pen_originalpos;
                                    tomecnt++;

                                    if (Check_flag)
                                    {
                                        // Replaces the last color start position with the lock's
                                        // end, so the color change falls on the lock rather than
                                        // on the jump.
                                        Start_Stitchcnt--;
                                        nuihajimeStart[Start_Stitchcnt] = pen_originalpos;
                                        Start_Stitchcnt++;
                                    }

                                    Pesx_rowdata[pen_originalpos] = Xcolorend;
                                    pen_originalpos++;
                                    Pesx_rowdata[pen_originalpos] = Ycolorend;
                                    pen_originalpos++;
                                    syukuflag = false;
                                }
                                else if (syukuflag && lengthA > FEED_LENGTH)
                                {
                                    // Without a pending path start, the same insertion happens
                                    // only when the stitches before were long enough and the jump
                                    // is longer than FEED_LENGTH, which is 5 input units at the
                                    // ×10 scale.
                                    float Xcolorend = Pesx_rowdata[pen_originalpos - 2];
                                    float Ycolorend = Pesx_rowdata[pen_originalpos - 1];

                                    pen_originalpos -= 2;

                                    for (int m = 0; m <= 3; m++)
                                    {
                                        Pesx_rowdata[pen_originalpos] = 0;
                                        pen_originalpos++;
                                    }

                                    stitchStart[tomecnt] = pen_originalpos;
                                    tomecnt++;

                                    if (Check_flag)
                                    {
                                        Start_Stitchcnt--;
                                        nuihajimeStart[Start_Stitchcnt] = pen_originalpos;
                                        Start_Stitchcnt++;
                                    }

                                    Pesx_rowdata[pen_originalpos] = Xcolorend;
                                    pen_originalpos++;
                                    Pesx_rowdata[pen_originalpos] = Ycolorend;
                                    pen_originalpos++;
                                    syukuflag = false;
                                }
                            }
                            else
                            {
                                Check_flag = true;
                            }
                        }
                    }
                    else if (MCount % 2 != 1)
                    {
                        // Numbers reach here only while MCount is even. newIndex counts down the
                        // skipped numbers after an l and stays at 0 afterwards.
                        if (newIndex > 0)
                        {
                            newIndex--;
                        }

                        if (newIndex == 0)
                        {
                            // Values are parsed with the invariant culture and scaled by 10, so
                            // 1.25 is stored as 12.5.
                            Pesx_rowdata[pen_originalpos] = float.Parse(str, NumberStyles.Float, CultureInfo.InvariantCulture) * 10;

                            // The first two values are the starting point and are stored as they
                            // are.
                            if (pen_originalpos < 2)
                            {
                                pen_originalpos++;
                            }
                            else if (!matcNum)
                            {
                                // A zero-length pair is dropped: on its y value the cursor steps
                                // back to its x, so the next pair overwrites it.
                                if (pen_originalpos % 2 == 1 && Pesx_rowdata[pen_originalpos - 1] == 0 && Pesx_rowdata[pen_originalpos] == 0)
                                {
                                    pen_originalpos--;
                                }
                                else
                                {
                                    if (xquipmentFlag)
                                    {
                                        if (EquipmentFlag == 1)
                                        {
                                            // The jump's y value (odd index) moves the deferred
                                            // check from stage 1 to stage 2.
                                            if (pen_originalpos % 2 == 1)
                                            {
                                                EquipmentFlag++;
                                            }
                                        }
                                        else if (EquipmentFlag == 2 && pen_originalpos % 2 != 0)
                                        {
                                            EquipmentFlag = 0;
                                            xquipmentFlag = false;

                                            for (int i = 0; i < 2; i++)
                                            {
                                                // Tests the jump pair and the pair after it, at
                                                // pen_originalpos -3/-2 and -1/0, for a length of 8
                                                // or more.
                                                if (Distance(Pesx_rowdata[pen_originalpos - 3 + (i * 2)], Pesx_rowdata[pen_originalpos - 2 + (i * 2)]) >= 8)
                                                {
                                                    xquipmentFlag = true;
                                                    break;
                                                }
                                            }

                                            // When the stitches before the jump were long
                                            // (syukuflag) and those around it are long too, no
                                            // lock is inserted here.
                                            if (!(syukuflag && xquipmentFlag))
                                            {
                                                if (syukuflag && !xquipmentFlag)
                                                {
                                                    // Long stitches before a short jump: an end lock
                                                    // goes in ahead of the last three pairs. Example: at
                                                    // pen_originalpos 41, values 36–41 are saved, zeros
                                                    // fill 36–39 and stitchStart gets 40. The values
                                                    // return at 40–45 with the cursor on 45, and the
                                                    // last feed end becomes 42, the new place of the
                                                    // jump pair.
                                                    float[] penRowdataB = new float[VECTOR_CHECK_LIMIT + 1];
                                                    for (int i = 0; i <= VECTOR_CHECK_LIMIT; i++)
                                                    {
                                                        penRowdataB[i] = Pesx_rowdata[pen_originalpos - (VECTOR_CHECK_LIMIT - i)];
                                                    }

                                                    pen_originalpos -= VECTOR_CHECK_LIMIT;

                                                    for (int i = 0; i <= 3; i++)
                                                    {
                                                        Pesx_rowdata[pen_originalpos] = 0;
                                                        pen_originalpos++;
                                                    }

                                                    stitchStart[tomecnt] = pen_originalpos;
                                                    tomecnt++;

                                                    feedCnt--;
                                                    aFeedEnd[feedCnt] = pen_originalpos + 2;
                                                    feedCnt++;

                                                    if (Check_flag)
                                                    {
                                                        Start_Stitchcnt--;
                                                        nuihajimeStart[Start_Stitchcnt] = pen_originalpos;
                                                        Start_Stitchcnt++;
                                                    }

                                                    for (int i = 0; i <= VECTOR_CHECK_LIMIT; i++)
                                                    {
                                                        Pesx_rowdata[pen_originalpos] = penRowdataB[i];
                                                        if (i != VECTOR_CHECK_LIMIT)
                                                        {
                                                            pen_originalpos++;
                                                        }
                                                    }
                                                }
                                                if (xquipmentFlag)
                                                {
                                                    // Long stitches at the jump: a four-value lock
                                                    // placeholder goes in before the jump pair. Example:
                                                    // at pen_originalpos 41, values 38–41 are saved,
                                                    // zeros fill 38–41, cTomeStart gets 42 and the
                                                    // values return at 42–45.
                                                    float[] penRowdataC = new float[4];
                                                    for (int i = 0; i <= 3; i++)
                                                    {
                                                        penRowdataC[i] = Pesx_rowdata[pen_originalpos - (3 - i)];
                                                    }

                                                    pen_originalpos -= 3;

                                                    for (int i = 0; i <= 3; i++)
                                                    {
                                                        Pesx_rowdata[pen_originalpos] = 0;
                                                        pen_originalpos++;
                                                    }

                                                    cTomeStart[cTomecnt] = pen_originalpos;
                                                    cTomecnt++;

                                                    for (int i = 0; i <= 3; i++)
                                                    {
                                                        Pesx_rowdata[pen_originalpos] = penRowdataC[i];
                                                        if (i != 3)
                                                        {
                                                            pen_originalpos++;
                                                        }
                                                    }
                                                }

                                                // These resets run unless both syukuflag and
                                                // xquipmentFlag were set.
                                                xquipmentFlag = false;
                                                Check_flag = false;
                                            }
                                        }
                                    }

                                    // Advances past the value just stored; after an insertion
                                    // above, the cursor sat on the last restored value.
                                    pen_originalpos++;

                                    // Delayed check for a path that follows another. Once its
                                    // first pair is complete (even cursor), the same lock test as
                                    // at l runs and matcNum is set, so the next pair goes through
                                    // the feed handling.
                                    if (Flag_RoadA && pen_originalpos % 2 == 0)
                                    {
                                        Flag_RoadA = false;
                                        syukuflag = false;
                                        matcNum = true;

                                        if (pen_originalpos > 2)
                                        {
                                            for (int i = 0; i < 2; i++)
                                            {
                                                if (Distance(Pesx_rowdata[pen_originalpos - 4 - (i * 2)], Pesx_rowdata[pen_originalpos - 3 - (i * 2)]) >= 8)
                                                {
                                                    syukuflag = true;
                                                    break;
                                                }
                                            }

                                            int lengthA = Distance(Pesx_rowdata[pen_originalpos - 2], Pesx_rowdata[pen_originalpos - 1]);

                                            if (Check_flag)
                                            {
                                                float Xcolorend = Pesx_rowdata[pen_originalpos - 2];
                                                float Ycolorend = Pesx_rowdata[pen_originalpos - 1];

                                                pen_originalpos -= 2;

                                                for (int m = 0; m <= 3; m++)
                                                {
                                                    Pesx_rowdata[pen_originalpos] = 0;
                                                    pen_originalpos++;
                                                }

                                                stitchStart[tomecnt] = pen_originalpos;
                                                tomecnt++;

                                                if (Check_flag)
                                                {
                                                    Start_Stitchcnt--;
                                                    nuihajimeStart[Start_Stitchcnt] = pen_originalpos;
                                                    Start_Stitchcnt++;
                                                }

                                                Pesx_rowdata[pen_originalpos] = Xcolorend;
                                                pen_originalpos++;
                                                Pesx_rowdata[pen_originalpos] = Ycolorend;
                                                pen_originalpos++;
                                                syukuflag = false;
                                            }
                                            else if (syukuflag && lengthA > FEED_LENGTH)
                                            {
                                                float Xcolorend = Pesx_rowdata[pen_originalpos - 2];
                                                float Ycolorend = Pesx_rowdata[pen_originalpos - 1];

                                                pen_originalpos -= 2;

                                                for (int m = 0; m <= 3; m++)
                                                {
                                                    Pesx_rowdata[pen_originalpos] = 0;
                                                    pen_originalpos++;
                                                }

                                                stitchStart[tomecnt] = pen_originalpos;
                                                tomecnt++;

                                                if (Check_flag)
                                                {
                                                    Start_Stitchcnt--;
                                                    nuihajimeStart[Start_Stitchcnt] = pen_originalpos;
                                                    Start_Stitchcnt++;
                                                }

                                                Pesx_rowdata[pen_originalpos] = Xcolorend;
                                                pen_originalpos++;
                                                Pesx_rowdata[pen_originalpos] = Ycolorend;
                                                pen_originalpos++;
                                                syukuflag = false;
                                            }
                                        }
                                        else
                                        {
                                            Check_flag = true;
                                        }
                                    }
                                }
                            }
                            else if (Pesx_rowdata[pen_originalpos] == 0)
                            {
                                // A zero in the first pair after l is stored provisionally. Two
                                // zeros mean a zero-length pair, and the cursor steps back over
                                // both.
                                pathMotoCnt++;
                                pen_originalpos++;

                                if (pathMotoCnt == 2)
                                {
                                    pen_originalpos -= 2;
                                    pathMotoCnt = 0;
                                }
                            }
                            else if (pathMotoCnt == 1)
                            {
                                // First value zero, second not: the cursor steps back to the
                                // zero's slot, and the pair later written is buf (the zero) and
                                // buf2. L measures the pair stored just before it.
                                float buf = Pesx_rowdata[pen_originalpos - 1];
                                float buf2 = Pesx_rowdata[pen_originalpos];
                                pen_originalpos--;
                                int L = Distance(Pesx_rowdata[pen_originalpos - 2], Pesx_rowdata[pen_originalpos - 1]);

                                // The first pair after l always records its slot as a feed end.
                                aFeedEnd[feedCnt] = pen_originalpos;
                                feedCnt++;

                                // If the pair before the jump is longer than FEED_LENGTH, a start
                                // lock with a cut mark is placed at the jump pair's slot.
                                if (Check_flag && L > FEED_LENGTH)
                                {
                                    // If the previous start lock is followed by only one stitch (8
                                    // lock values plus 1 pair is 10 back), that lock is dropped.
                                    // Example: with a lock at 100, a stitch at 108–109 and the
                                    // cursor at 110, the stitch moves to 100–101, the feed end
                                    // becomes 102 and the new lock starts at 102.
                                    if (pen_originalpos > 2 && doudo[pathBCnt - 1] == pen_originalpos - 10)
                                    {
                                        feedCnt--;
                                        aFeedEnd[feedCnt] = aFeedEnd[feedCnt] - NUIHAJIME_TOMENUI;
                                        feedCnt++;

                                        float buff = Pesx_rowdata[pen_originalpos - 2];
                                        float buff2 = Pesx_rowdata[pen_originalpos - 1];
                                        pen_originalpos = doudo[pathBCnt - 1];

                                        Pesx_rowdata[pen_originalpos] = buff;
                                        pen_originalpos++;

                                        Pesx_rowdata[pen_originalpos] = buff2;
                                        pen_originalpos++;

                                        pathBCnt--;
                                        pathCCnt--;
                                    }

                                    // The lock position is recorded both as a start lock and as a
                                    // cut position.
                                    doudo[pathBCnt] = pen_originalpos;
                                    pathBCnt++;

                                    bTomeStart[pathCCnt] = pen_originalpos;
                                    pathCCnt++;

                                    // Eight placeholder values are written, so the saved pair
                                    // lands after the lock.
                                    Nuihajime_TomeDataPlus(pen_originalpos);

                                    pen_originalpos += NUIHAJIME_TOMENUI;
                                    Check_flag = false;
                                }
                                else if (L > FEED_LENGTH)
                                {
                                    if (pen_originalpos > 2 && doudo[pathBCnt - 1] == pen_originalpos - 10)
                                    {
                                        feedCnt--;
                                        aFeedEnd[feedCnt] = aFeedEnd[feedCnt] - NUIHAJIME_TOMENUI;
                                        feedCnt++;

                                        float buff = Pesx_rowdata[pen_originalpos - 2];
                                        float buff2 = Pesx_rowdata[pen_originalpos - 1];
                                        pen_originalpos = doudo[pathBCnt - 1];

                                        Pesx_rowdata[pen_originalpos] = buff;
                                        pen_originalpos++;

                                        Pesx_rowdata[pen_originalpos] = buff2;
                                        pen_originalpos++;

                                        pathBCnt--;
                                        pathCCnt--;
                                    }

                                    doudo[pathBCnt] = pen_originalpos;
                                    pathBCnt++;

                                    bTomeStart[pathCCnt] = pen_originalpos;
                                    pathCCnt++;

                                    Nuihajime_TomeDataPlus(pen_originalpos);

                                    pen_originalpos += NUIHAJIME_TOMENUI;
                                    Check_flag = false;
                                }
                                else if (pen_originalpos > 2)
                                {
                                    // A short jump with earlier data gets no lock now. A deferred
                                    // check decides after the next pair, starting at stage 2
                                    // because both values of this pair are already stored.
                                    xquipmentFlag = true;
                                    EquipmentFlag = 2;
                                }
                                else
                                {
                                    // At the very start with a short first pair, a start lock
                                    // without a cut mark follows the starting point.
                                    doudo[pathBCnt] = pen_originalpos;
                                    pathBCnt++;

                                    Nuihajime_TomeDataPlus(pen_originalpos);

                                    pen_originalpos += NUIHAJIME_TOMENUI;
                                    Check_flag = false;
                                }

                                // Writes the saved pair at the cursor, after any lock inserted
                                // above.
                                Pesx_rowdata[pen_originalpos] = buf;
                                pen_originalpos++;

                                Pesx_rowdata[pen_originalpos] = buf2;
                                pen_originalpos++;

                                matcNum = false;
                                pathMotoCnt = 0;
                            }
                            else
                            {
                                // First value nonzero: only the x value is stored here. matcNum is
                                // cleared, so the y value arrives as an ordinary number.
                                float buf = Pesx_rowdata[pen_originalpos];
                                int L = Distance(Pesx_rowdata[pen_originalpos - 2], Pesx_rowdata[pen_originalpos - 1]);

                                aFeedEnd[feedCnt] = pen_originalpos;
                                feedCnt++;

                                if (Check_flag && L > FEED_LENGTH)
                                {
                                    if (pen_originalpos > 2 && doudo[pathBCnt - 1] == pen_originalpos - 10)
                                    {
                                        feedCnt--;
                                        aFeedEnd[feedCnt] = aFeedEnd[feedCnt] - NUIHAJIME_TOMENUI;
                                        feedCnt++;

                                        float buff = Pesx_rowdata[pen_originalpos - 2];
                                        float buff2 = Pesx_rowdata[pen_originalpos - 1];
                                        pen_originalpos = doudo[pathBCnt - 1];

                                        Pesx_rowdata[pen_originalpos] = buff;
                                        pen_originalpos++;

                                        Pesx_rowdata[pen_originalpos] = buff2;
                                        pen_originalpos++;

                                        pathBCnt--;
                                        pathCCnt--;
                                    }

                                    doudo[pathBCnt] = pen_originalpos;
                                    pathBCnt++;

                                    bTomeStart[pathCCnt] = pen_originalpos;
                                    pathCCnt++;

                                    Nuihajime_TomeDataPlus(pen_originalpos);

                                    pen_originalpos += NUIHAJIME_TOMENUI;
                                    Check_flag = false;
                                }
                                else if (L > FEED_LENGTH)
                                {
                                    if (pen_originalpos > 4 && doudo[pathBCnt - 1] == pen_originalpos - 10)
                                    {
                                        feedCnt--;
                                        aFeedEnd[feedCnt] = aFeedEnd[feedCnt] - NUIHAJIME_TOMENUI;
                                        feedCnt++;

                                        float buff = Pesx_rowdata[pen_originalpos - 2];
                                        float buff2 = Pesx_rowdata[pen_originalpos - 1];
                                        pen_originalpos = doudo[pathBCnt - 1];

                                        Pesx_rowdata[pen_originalpos] = buff;
                                        pen_originalpos++;

                                        Pesx_rowdata[pen_originalpos] = buff2;
                                        pen_originalpos++;

                                        pathBCnt--;
                                        pathCCnt--;
                                    }

                                    doudo[pathBCnt] = pen_originalpos;
                                    pathBCnt++;

                                    bTomeStart[pathCCnt] = pen_originalpos;
                                    pathCCnt++;

                                    Nuihajime_TomeDataPlus(pen_originalpos);

                                    pen_originalpos += NUIHAJIME_TOMENUI;
                                    Check_flag = false;
                                }
                                else if (pen_originalpos > 2)
                                {
                                    xquipmentFlag = true;
                                    // Stage 1, because the jump pair's y value is still to come.
                                    EquipmentFlag = 1;
                                }
                                else
                                {
                                    doudo[pathBCnt] = pen_originalpos;
                                    pathBCnt++;

                                    Nuihajime_TomeDataPlus(pen_originalpos);

                                    pen_originalpos += NUIHAJIME_TOMENUI;
                                    Check_flag = false;
                                }

                                // Unlike the branch above, Check_flag is cleared here whichever
                                // case ran.
                                Pesx_rowdata[pen_originalpos] = buf;
                                pen_originalpos++;

                                matcNum = false;
                                pathMotoCnt = 0;
                                Check_flag = false;
                            }
                        }
                    }
                }

                // 終了処理
                maxIndex = pen_originalpos;
                // Snapshots the cursor and counters at the end of each path; the later passes read
                // the last snapshot.
                lastTomecnt = tomecnt;
                lastCTomecnt = cTomecnt;
                lastFeedCnt = feedCnt;
                lastPathCCnt = pathCCnt;
                lastPathBCnt = pathBCnt;

                if (remainingShapes != 0)
                {
                    // Another path follows. Its start becomes a new color start, and Check_flag
                    // with Flag_RoadA make the next lock insertion take over that position.
                    Check_flag = true;

                    nuihajimeStart[Start_Stitchcnt] = pen_originalpos;
                    Start_Stitchcnt++;

                    Flag_RoadA = true;
                }
                else
                {
                    syukuflag = false;

                    // Last path: checks the final four pairs. A closing lock is triggered if
                    // either of the two pairs before the last two is at least 20 long, or either
                    // of the last two is at least 8 long.
                    uint lastStitch = pen_originalpos - 1;

                    for (int i = 0; i < 2; i++)
                    {
                        if (Distance(Pesx_rowdata[lastStitch - 7 + (i * 2)], Pesx_rowdata[lastStitch - 6 + (i * 2)]) >= TOMENUI_LENGTH_LAST_STITCH)
                        {
                            syukuflag = true;
                            break;
                        }
                    }

                    for (int i = 0; i < 2; i++)
                    {
                        if (Distance(Pesx_rowdata[lastStitch - 3 + (i * 2)], Pesx_rowdata[lastStitch - 2 + (i * 2)]) >= 8)
                        {
                            syukuflag = true;
                            break;
                        }
                    }

                    if (syukuflag)
                    {
                        // The closing end-lock placeholder is four zeros appended after the last
                        // pair.
                        for (int i = 0; i <= 3; i++)
                        {
                            Pesx_rowdata[pen_originalpos] = 0;
                            pen_originalpos++;
                        }

                        stitchStart[tomecnt] = pen_originalpos;
                        tomecnt++;

                        if (Check_flag)
                        {
                            Start_Stitchcnt--;
                            nuihajimeStart[Start_Stitchcnt] = pen_originalpos;
                            Start_Stitchcnt++;

                            Check_flag = false;
                        }

                        syukuflag = false;
                    }

                    maxIndex = pen_originalpos;
                    lastTomecnt = tomecnt;
                    lastCTomecnt = cTomecnt;
                    lastPathBCnt = pathBCnt;
                    lastFeedCnt = feedCnt;
                    lastPathCCnt = pathCCnt;
                    // Stops the loop after the last path.
                    break;
                }
            }

            // 縫い始めの止め縫いの向きを揃える
            double bufX = 0, bufY = 0, avex = 0, avey = 0, bufmax_length = 0, max_length = 0, vecX = 0, vecY = 0;

            // Restores the final cursor and counts snapshotted after the last path.
            pen_originalpos = maxIndex;
            feedCnt = lastFeedCnt;
            pathBCnt = lastPathBCnt;

            // First pass: aims each start lock that sits at a recorded feed end along the stitches
            // that follow it. The scans over feed ends and over j only locate that match.
            for (int penRert = 0; penRert < pathBCnt; penRert++)
            {
                for (int i = 0; i < feedCnt; i++)
                {
                    if (doudo[penRert] == aFeedEnd[i])
                    {
                        for (int j = 0; j < pen_originalpos; j++)
                        {
                            if (j == doudo[penRert])
                            {
                                // Sums up to five pairs after the 8-value lock (offsets 8 to 17),
                                // stopping as soon as the running sum is at least 8 long.
                                int m2 = NUIHAJIME_TOMENUI;

                                do
                                {
                                    int mx = (int)Math.Round(Pesx_rowdata[aFeedEnd[i] + m2]);
                                    m2++;
                                    int my = (int)Math.Round(Pesx_rowdata[aFeedEnd[i] + m2]);
                                    m2++;

                                    bufX += mx;
                                    bufY += my;

                                    bufmax_length = Hypot(bufX, bufY);

                                    if (bufmax_length > max_length)
                                    {
                                        max_length = bufmax_length;
                                        avex = bufX;
                                        avey = bufY;
                                    }

                                    if (max_length >= 8)
                                    {
                                        break;
                                    }
                                } while (m2 != 18);

                                // Example: following pairs (3, 0), (4, 0), (2, 0) give running
                                // lengths 3, 7 and 9, so the loop stops at 9 and the vector is
                                // (9·8/9, 0) = (8, 0). If five pairs never reach 8, the longest
                                // running sum is scaled to length 8 instead.
                                if (max_length >= 8)
                                {
                                    vecX = bufX * 8;
                                    vecY = bufY * 8;
                                }
                                else
                                {
                                    vecX = avex * 8;
                                    vecY = avey * 8;
                                }

                                vecX /= max_length;
                                vecY /= max_length;

                                for (int k = 0; k < 2; k++)
                                {
                                    // The lock becomes v, -v, v, -v, each part truncated by the
                                    // short cast: out along the coming stitches and back, twice,
                                    // ending where it began.
                                    Pesx_rowdata[j + (4 * k)] = (short)vecX;
                                    Pesx_rowdata[j + (4 * k) + 1] = (short)vecY;
                                    Pesx_rowdata[j + (4 * k) + 2] = (short)(-vecX);
                                    Pesx_rowdata[j + (4 * k) + 3] = (short)(-vecY);
                                }

                                max_length = 0;
                                bufX = 0;
                                bufY = 0;
                                avex = 0;
                                avey = 0;
                                break;
                            }
                        }
                        break;
                    }
                }
            }

            // 縫い終わりの止め縫いの向きを揃える
            bufX = 0;
            bufY = 0;
            avex = 0;
            avey = 0;
            bufmax_length = 0;
            max_length = 0;
            vecX = 0;
            vecY = 0;

            tomecnt = lastTomecnt;

            // Second pass: for each end lock, sums up to five pairs before its four placeholder
            // values, walking backwards from the nearest, with the same stop rule and scaling.
            for (int j = 0; j < tomecnt; j++)
            {
                for (int i = 0; i <= pen_originalpos; i++)
                {
                    if (i == stitchStart[j])
                    {
                        int m2 = 0;

                        do
                        {
                            int mx = (int)Math.Round(Pesx_rowdata[stitchStart[j] - 6 - (2 * m2)]);
                            int my = (int)Math.Round(Pesx_rowdata[stitchStart[j] - 5 - (2 * m2)]);
                            m2++;

                            bufX += mx;
                            bufY += my;

                            bufmax_length = Hypot(bufX, bufY);

                            if (bufmax_length > max_length)
                            {
                                max_length = bufmax_length;
                                avex = bufX;
                                avey = bufY;
                            }

                            if (max_length >= 8)
                            {
                                break;
                            }
                        } while (m2 != 5);

                        if (max_length >= 8)
                        {
                            vecX = bufX * 8;
                            vecY = bufY * 8;
                        }
                        else
                        {
                            vecX = avex * 8;
                            vecY = avey * 8;
                        }

                        vecX /= max_length;
                        vecY /= max_length;

                        // The placeholders become -v then +v: a step back against the incoming
                        // direction, then a return.
                        Pesx_rowdata[stitchStart[j] - 4] = (short)(-vecX);
                        Pesx_rowdata[stitchStart[j] - 3] = (short)(-vecY);
                        Pesx_rowdata[stitchStart[j] - 2] = (short)vecX;
                        Pesx_rowdata[stitchStart[j] - 1] = (short)vecY;

                        max_length = 0;
                        bufX = 0;
                        bufY = 0;
                    }
                }
            }

            // 送り直前の止め縫いの向きを揃える
            bufX = 0;
            bufY = 0;
            avex = 0;
            avey = 0;
            bufmax_length = 0;
            max_length = 0;
            vecX = 0;
            vecY = 0;

            cTomecnt = lastCTomecnt;

            // Third pass: for each lock placed before a feed, sums up to five pairs starting at
            // the lock position (the jump and what follows) with the same rule.
            for (int j = 0; j < cTomecnt; j++)
            {
                for (int i = 0; i <= pen_originalpos; i++)
                {
                    if (i == cTomeStart[j])
                    {
                        int m2 = 0;

                        do
                        {
                            int mx = (int)Math.Round(Pesx_rowdata[cTomeStart[j] + (2 * m2)]);
                            int my = (int)Math.Round(Pesx_rowdata[cTomeStart[j] + (2 * m2) + 1]);
                            m2++;

                            bufX += mx;
                            bufY += my;

                            bufmax_length = Math.Sqrt(bufX * bufX + bufY * bufY);

                            if (bufmax_length > max_length)
                            {
                                max_length = bufmax_length;
                                avex = bufX;
                                avey = bufY;
                            }

                            if (max_length >= 8)
                            {
                                break;
                            }
                        } while (m2 != 5);

                        if (max_length >= 8)
                        {
                            vecX = bufX * 8;
                            vecY = bufY * 8;
                        }
                        else
                        {
                            vecX = avex * 8;
                            vecY = avey * 8;
                        }

                        vecX /= max_length;
                        vecY /= max_length;

                        // -v then +v: a step opposite to the outgoing direction and back, before
                        // the jump.
                        Pesx_rowdata[cTomeStart[j] - 4] = (short)(-vecX);
                        Pesx_rowdata[cTomeStart[j] - 3] = (short)(-vecY);
                        Pesx_rowdata[cTomeStart[j] - 2] = (short)vecX;
                        Pesx_rowdata[cTomeStart[j] - 1] = (short)vecY;

                        max_length = 0;
                        bufX = 0;
                        bufY = 0;
                    }
                }
            }

            // The first pair is absolute and is offset by xPos and yPos: with xPos 50, a first x
            // of 123 becomes 73.
            penRowdata[0, 0] = (short)(Math.Floor(Pesx_rowdata[0]) - xPos);
            penRowdata[0, 1] = (short)(Math.Floor(Pesx_rowdata[1]) - yPos);

            // Each later pair is rounded and added to the previous absolute point. pen_originalpos
            // / 2 pairs are built, and the integer division drops an odd trailing value.
            for (int i = 1; i < pen_originalpos / 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    if (j == 0)
                    {
                        penRowdata[i, j] = (short)(penRowdata[i - 1, j] + Math.Round(Pesx_rowdata[2 * i]));
                    }
                    else
                    {
                        penRowdata[i, j] = (short)(penRowdata[i - 1, j] + Math.Round(Pesx_rowdata[2 * i + 1]));
                    }
                }
            }

            int
                SAindex = 0,
                SBindex = 0,
                SCindex = 0;

            // Four bytes per pair: x then y, each as a little-endian 16-bit word.
            byte[] penData = new byte[pen_originalpos * 2];

            for (int i = 0; i < pen_originalpos * 2; i += 4)
            {
                // Each coordinate is shifted left by 3, which leaves its low three bits free for
                // flags, then split into low and high bytes. x = 100 gives 800 = 0x0320, so bytes
                // 0x20 and 0x03; x = -1 gives 0xF8 and 0xFF.
                penData[i] = (byte)((penRowdata[i / 4, 0] << 3) & 255);

                if (i == pen_originalpos * 2 - 4)
                {
                    // The last stitch gets DATA_END in its x byte in place of any color flag.
                    penData[i] |= DATA_END;
                }
                else if (i == nuihajimeStart[SCindex] * 2 - 4)
                {
                    // COLOR_END marks the pair just before a color start position: a start at 120
                    // matches i = 236, pair 59, whose values sit at 118–119. Only the next unused
                    // entry is compared, so entries must rise for each one to be matched.
                    penData[i] |= COLOR_END;
                    if (SCindex < shapeNum)
                    {
                        SCindex++;
                    }
                }

                penData[i + 1] = (byte)(((penRowdata[i / 4, 0] << 3) >> 8) & 255);

                penData[i + 2] = (byte)((penRowdata[i / 4, 1] << 3) & 255);

                // FEED_DATA goes in the y byte of the pair just before each feed end, matched the
                // same way.
                if (i == (aFeedEnd[SAindex] - 2) * 2)
                {
                    penData[i + 2] |= FEED_DATA;
                    if (SAindex < lastFeedCnt)
                    {
                        SAindex++;
                    }
                }

                // CUT_DATA likewise marks the pair before each cut position.
                if (i == (bTomeStart[SBindex] - 2) * 2)
                {
                    penData[i + 2] |= CUT_DATA;
                    if (SBindex < lastPathCCnt)
                    {
                        SBindex++;
                    }
                }

                penData[i + 3] = (byte)(((penRowdata[i / 4, 1] << 3) >> 8) & 255);
            }

            // Zeros are the untouched tail of the 1000-slot array; what remains are the recorded
            // color start positions, in the order written.
            uint[] colorCount = nuihajimeStart.Where(e => e != 0).ToArray();

            return new StitchInfomation(penData, colorCount);
        }
    } // class
} // namespace
