/*
 * Builds a sound key of at most four characters for a name: DoubleMetaphone uppercases and pads
 * the name, then walks it letter by letter, appending codes to _PrimaryKey and moving the position
 * past however many letters each rule consumes. C, G and S are handed to DoC, DoG and DoS, which
 * append their code and return the next position; the other letters are handled inline. All
 * methods share mWord, mLast and _PrimaryKey, so calls on one instance must not overlap, and
 * PrimaryKey is read after DoubleMetaphone returns.
 */
using System;

// Lawrence Philips' Double Metaphone: the primary key of a name, the sound key that the
// permit and contact records store beside the Soundex key (LastNameMetaPhone, 4 characters at most).
public class myDoubleMetaphone
{
    /// <summary>
    /// The loop stops once four characters are reached, but one step can add two (KS, TS, SK, KN,
    /// KL), so the key is cut back at the end.
    /// </summary>
    private const int KeyLength = 4;
    private string mWord = "";
    private int mLast = 0;
    private System.Text.StringBuilder _PrimaryKey = new System.Text.StringBuilder();

    /// <summary>
    /// Each DoubleMetaphone call replaces the builder, so a reference taken earlier keeps the
    /// earlier key.
    /// </summary>
    public System.Text.StringBuilder PrimaryKey
    {
        get { return _PrimaryKey; }
    }

    public myDoubleMetaphone()
    {
    }

    // true when the letters at mPos are one of the strings given
    private bool At(int mPos, params string[] aList)
    {
        // Negative positions and matches that would run past the end give false, so callers may
        // look behind i freely: At(-1, "UMB") is false.
        foreach (string s in aList)
        {
            if (mPos >= 0 && mPos + s.Length <= mWord.Length && mWord.Substring(mPos, s.Length).Equals(s)) { return true; }
        }
        return false;
    }

    private char Letter(int mPos)
    {
        if (mPos < 0 || mPos >= mWord.Length) { return '\0'; }
        return mWord[mPos];
    }

    private bool IsVowel(int mPos)
    {
        return "AEIOUY".IndexOf(Letter(mPos)) > -1;
    }

    private bool IsSlavoGermanic()
    {
        return mWord.IndexOf('W') > -1 || mWord.IndexOf('K') > -1 || mWord.IndexOf("CZ") > -1;
    }

    private bool IsGermanic()
    {
        return At(0, "VAN ", "VON ", "SCH");
    }

    // the position after the letter at mPos, and after its twin when one of aTwins follows it
    private int Past(int mPos, params string[] aTwins)
    {
        return mPos + (At(mPos + 1, aTwins) ? 2 : 1);
    }

    private void Add(string m)
    {
        _PrimaryKey.Append(m);
    }

    public void DoubleMetaphone(string mName)
    {
        _PrimaryKey = new System.Text.StringBuilder();
        if (mName == null) { return; }
        mWord = mName.Trim().ToUpper();
        if (mWord.Equals(string.Empty)) { return; }
        mLast = mWord.Length - 1;
        // Five spaces of padding let end-of-word tests read a space, such as the JOSE check of
        // Letter(i + 4) and the " C" test in DoC.
        mWord = mWord + "     ";
        bool bSlavo = IsSlavoGermanic();
        int i = 0;

        // The first letter of these pairs is silent: KNIGHT starts at N and keys as NT.
        if (At(0, "GN", "KN", "PN", "WR", "PS")) { i = 1; }
        if (Letter(0) == 'X') { Add("S"); i = 1; }

        while (_PrimaryKey.Length < KeyLength && i <= mLast)
        {
            char c = Letter(i);
            switch (c)
            {
                case 'A': case 'E': case 'I': case 'O': case 'U': case 'Y':
                    // Vowels are coded only at the start, as A; ANNA gives A, then N with its twin
                    // skipped, and the last A is dropped: AN.
                    if (i == 0) { Add("A"); }
                    i++;
                    break;
                case 'B':
                    Add("P");
                    i = Past(i, "B");
                    break;
                case '\u00C7':
                    Add("S");
                    i++;
                    break;
                case 'C':
                    i = DoC(i);
                    break;
                case 'D':
                    if (At(i, "DG"))
                    {
                        if (At(i + 2, "I", "E", "Y")) { Add("J"); i += 3; }
                        else { Add("TK"); i += 2; }
                    }
                    else if (At(i, "DT", "DD")) { Add("T"); i += 2; }
                    else { Add("T"); i++; }
                    break;
                case 'F':
                    Add("F");
                    i = Past(i, "F");
                    break;
                case 'G':
                    i = DoG(i, bSlavo);
                    break;
                case 'H':
                    // H counts only at the start or after a vowel, and only before a vowel, which
                    // is skipped with it: HAROLD keys as HRLT.
                    if ((i == 0 || IsVowel(i - 1)) && IsVowel(i + 1)) { Add("H"); i += 2; }
                    else { i++; }
                    break;
                case 'J':
                    if (At(i, "JOSE") || At(0, "SAN "))
                    {
                        if ((i == 0 && Letter(i + 4) == ' ') || At(0, "SAN ")) { Add("H"); }
                        else { Add("J"); }
                        i++;
                        break;
                    }
                    if (i == 0) { Add("J"); }
                    else if (IsVowel(i - 1) && !bSlavo && (Letter(i + 1) == 'A' || Letter(i + 1) == 'O')) { Add("J"); }
                    else if (i == mLast) { Add("J"); }
                    else if (!At(i + 1, "L", "T", "K", "S", "N", "M", "B", "Z") && !At(i - 1, "S", "K", "L")) { Add("J"); }
                    i = Past(i, "J");
                    break;
                case 'K':
                    Add("K");
                    i = Past(i, "K");
                    break;
                case 'L':
                    Add("L");
                    i = Past(i, "L");
                    break;
                case 'M':
                    Add("M");
                    // A B after UMB at the end or before ER is skipped with the M: DUMB gives T,
                    // then M with i jumping from 2 to 4, so TM.
                    if ((At(i - 1, "UMB") && (i + 1 == mLast || At(i + 2, "ER"))) || Letter(i + 1) == 'M') { i += 2; }
                    else { i++; }
                    break;
                case 'N':
                    Add("N");
                    i = Past(i, "N");
                    break;
                case '\u00D1':
                    Add("N");
                    i++;
                    break;
                case 'P':
                    if (Letter(i + 1) == 'H') { Add("F"); i += 2; }
                    else { Add("P"); i = Past(i, "P", "B"); }
                    break;
                case 'Q':
                    Add("K");
                    i = Past(i, "Q");
                    break;
                case 'R':
                    // a French ending such as Rogier: the R is silent
                    if (!(i == mLast && !bSlavo && At(i - 2, "IE") && !At(i - 4, "ME", "MA"))) { Add("R"); }
                    i = Past(i, "R");
                    break;
                case 'S':
                    i = DoS(i, bSlavo);
                    break;
                case 'T':
                    if (At(i, "TION") || At(i, "TIA", "TCH")) { Add("X"); i += 3; }
                    else if (At(i, "TH") || At(i, "TTH"))
                    {
                        // 0 is the key character for TH, except before OM or AM (THOMAS) or in a
                        // Germanic name, which get T.
                        if (At(i + 2, "OM", "AM") || IsGermanic()) { Add("T"); }
                        else { Add("0"); }
                        i += 2;
                    }
                    else { Add("T"); i = Past(i, "T", "D"); }
                    break;
                case 'V':
                    Add("F");
                    i = Past(i, "V");
                    break;
                case 'W':
                    if (At(i, "WR")) { Add("R"); i += 2; break; }
                    if (i == 0 && (IsVowel(i + 1) || At(i, "WH"))) { Add("A"); }
                    if (At(i, "WICZ", "WITZ")) { Add("TS"); i += 4; }
                    else { i++; }
                    break;
                case 'X':
                    // A final X after IAU, EAU, AU or OU is silent: BREAUX keys as PR.
                    if (!(i == mLast && (At(i - 3, "IAU", "EAU") || At(i - 2, "AU", "OU")))) { Add("KS"); }
                    i = Past(i, "C", "X");
                    break;
                case 'Z':
                    if (Letter(i + 1) == 'H') { Add("J"); i += 2; }
                    else { Add("S"); i = Past(i, "Z"); }
                    break;
                // Digits, punctuation, the space inside a two-word name and letters not listed add
                // nothing.
                default:
                    i++;
                    break;
            }
        }
        // Three characters followed by KS make five, trimmed here to four.
        if (_PrimaryKey.Length > KeyLength) { _PrimaryKey.Length = KeyLength; }
    }

    /// <summary>
    /// The tests run in order, and the first that matches appends its code and returns the next
    /// position.
    /// </summary>
    private int DoC(int i)
    {
        // Germanic: Bacher, Macher
        if (i > 1 && !IsVowel(i - 2) && At(i - 1, "ACH") && Letter(i + 2) != 'I' && (Letter(i + 2) != 'E' || At(i - 2, "BACHER", "MACHER")))
        {
            Add("K"); return i + 2;
        }
        if (i == 0 && At(i, "CAESAR")) { Add("S"); return i + 2; }
        if (At(i, "CHIA")) { Add("K"); return i + 2; }
        if (At(i, "CH"))
        {
            if (i > 0 && At(i, "CHAE")) { Add("K"); return i + 2; }
            // Greek at the start: Charisma, Chorus, Chymist
            if (i == 0 && (At(i + 1, "HARAC", "HARIS") || At(i + 1, "HOR", "HYM", "HIA", "HEM")) && !At(0, "CHORE"))
            {
                Add("K"); return i + 2;
            }
            // CHURCH keys as XRX: neither CH meets these K cases, the U is dropped and the R kept.
            if (IsGermanic() || At(i - 2, "ORCHES", "ARCHIT", "ORCHID") || At(i + 2, "T", "S")
                || ((At(i - 1, "A", "O", "U", "E") || i == 0) && (At(i + 2, "L", "R", "N", "M", "B", "H", "F", "V", "W", " ") || i + 1 == mLast)))
            {
                Add("K");
            }
            else if (i > 0 && At(0, "MC")) { Add("K"); }
            else { Add("X"); }
            return i + 2;
        }
        if (At(i, "CZ") && !At(i - 2, "WICZ")) { Add("S"); return i + 2; }
        // This looks one letter ahead, so the CIA of FOCACCIA is taken from the C before it: F, K,
        // then X with i jumping from 4 to 7, giving FKX.
        if (At(i + 1, "CIA")) { Add("X"); return i + 3; }
        // A doubled C (but not MCC at the start) before I, E or H, other than HU, gives KS after
        // an initial A or in UCCEE and UCCES, and X otherwise; any other doubled C gives K.
        if (At(i, "CC") && !(i == 1 && Letter(0) == 'M'))
        {
            if (At(i + 2, "I", "E", "H") && !At(i + 2, "HU"))
            {
                if ((i == 1 && Letter(i - 1) == 'A') || At(i - 1, "UCCEE", "UCCES")) { Add("KS"); }
                else { Add("X"); }
                return i + 3;
            }
            Add("K"); return i + 2;
        }
        if (At(i, "CK", "CG", "CQ")) { Add("K"); return i + 2; }
        if (At(i, "CI", "CE", "CY")) { Add("S"); return i + 2; }
        Add("K");
        // A space then C, Q or G is skipped with it, so MAC CAFFREY codes the second C only once.
        if (At(i + 1, " C", " Q", " G")) { return i + 3; }
        if (At(i + 1, "C", "K", "Q") && !At(i + 1, "CE", "CI")) { return i + 2; }
        return i + 1;
    }

    private int DoG(int i, bool bSlavo)
    {
        if (Letter(i + 1) == 'H')
        {
            if (i > 0 && !IsVowel(i - 1)) { Add("K"); return i + 2; }
            if (i == 0) { Add(Letter(i + 2) == 'I' ? "J" : "K"); return i + 2; }
            // silent: Hugh, bough, broughton
            if ((i > 1 && At(i - 2, "B", "H", "D")) || (i > 2 && At(i - 3, "B", "H", "D")) || (i > 3 && At(i - 4, "B", "H")))
            {
                return i + 2;
            }
            // laugh, cough, rough, tough
            if (i > 2 && Letter(i - 1) == 'U' && At(i - 3, "C", "G", "L", "R", "T")) { Add("F"); }
            else if (i > 0 && Letter(i - 1) != 'I') { Add("K"); }
            return i + 2;
        }
        if (Letter(i + 1) == 'N')
        {
            // An initial vowel then GN, as in AGNES, keeps both sounds as KN; otherwise GN gives
            // N, or KN when EY follows or bSlavo is set.
            if (i == 1 && IsVowel(0) && !bSlavo) { Add("KN"); }
            else if (!At(i + 2, "EY") && Letter(i + 1) != 'Y' && !bSlavo) { Add("N"); }
            else { Add("KN"); }
            return i + 2;
        }
        if (At(i + 1, "LI") && !bSlavo) { Add("KL"); return i + 2; }
        if (i == 0 && (Letter(i + 1) == 'Y' || At(i + 1, "ES", "EP", "EB", "EL", "EY", "IB", "IL", "IN", "IE", "EI", "ER")))
        {
            Add("K"); return i + 2;
        }
        if ((At(i + 1, "ER") || Letter(i + 1) == 'Y') && !At(0, "DANGER", "RANGER", "MANGER") && !At(i - 1, "E", "I") && !At(i - 1, "RGY", "OGY"))
        {
            Add("K"); return i + 2;
        }
        // GEORGE takes this branch twice, at 0 and at 4, and keys as JRJ.
        if (At(i + 1, "E", "I", "Y") || At(i - 1, "AGGI", "OGGI"))
        {
            if (IsGermanic() || At(i + 1, "ET")) { Add("K"); }
            else { Add("J"); }
            return i + 2;
        }
        Add("K");
        return Past(i, "G");
    }

    private int DoS(int i, bool bSlavo)
    {
        // The S of ISL or YSL is silent: ISLAND keys as ALNT.
        if (At(i - 1, "ISL", "YSL")) { return i + 1; }
        if (i == 0 && At(i, "SUGAR")) { Add("X"); return i + 1; }
        if (At(i, "SH"))
        {
            Add(At(i + 1, "HEIM", "HOEK", "HOLM", "HOLZ") ? "S" : "X");
            return i + 2;
        }
        if (At(i, "SIO", "SIA") || At(i, "SIAN")) { Add("S"); return i + 3; }
        if ((i == 0 && At(i + 1, "M", "N", "L", "W")) || At(i + 1, "Z"))
        {
            Add("S");
            return Past(i, "Z");
        }
        if (At(i, "SC"))
        {
            if (Letter(i + 2) == 'H')
            {
                // Dutch: school, schenker; German: Schmidt, Schneider
                if (At(i + 3, "OO", "UY", "ED", "EM")) { Add("SK"); }
                else { Add("X"); }
                return i + 3;
            }
            if (At(i + 2, "I", "E", "Y")) { Add("S"); return i + 3; }
            Add("SK");
            // Every SC case skips three letters, so in SCOTT the O goes with them and the key is
            // SKT.
            return i + 3;
        }
        // French endings such as Artois: the S is silent
        if (!(i == mLast && At(i - 2, "AI", "OI"))) { Add("S"); }
        return Past(i, "S", "Z");
    }
}
