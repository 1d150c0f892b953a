// Stand-in for RTL TextMesh Pro's RTLSupport: FixRTL shapes Persian/Arabic letters into their
// joined presentation forms and orders each line for left-to-right display.
using System.Collections.Generic;
using System.Text;

public class RTLSupport
{
    internal static readonly RTLSupport Shared = new RTLSupport();

    // Each letter's first presentation form (isolated); then final, and for letters that join
    // to the left also initial and medial.
    private static readonly Dictionary<char, int> forms = new Dictionary<char, int> {
        ['پ'] = 0xFB56, ['چ'] = 0xFB7A, ['ژ'] = 0xFB8A, ['ک'] = 0xFB8E, ['گ'] = 0xFB92, ['ی'] = 0xFBFC };
    private const string RightOnly = "آأؤإاةدذرزژوى";
    private const string Mirrored = "()[]{}<>«»";
    private const char Lam = 'ل', Tatweel = 'ـ', Zwnj = '\u200C';

    static RTLSupport() {
        int f = 0xFE81;
        foreach (char c in "آأؤإئابةتثجحخدذرزسشصضطظعغفقكلمنهوىي") {
            forms[c] = f;
            f += RightOnly.IndexOf(c) < 0 ? 4 : 2;
        }
    }

    private static bool IsMark(char c) => c >= '\u064B' && c <= '\u065F' || c == '\u0670';
    private static bool Joins(char c) => c == Tatweel || forms.ContainsKey(c);
    private static bool JoinsLeft(char c) => c == Tatweel || forms.ContainsKey(c) && RightOnly.IndexOf(c) < 0;

    public string FixRTL(string input) {
        var lines = Shape(input).Split('\n');
        for (int i = 0; i < lines.Length; i++) lines[i] = Order(lines[i]);
        return string.Join("\n", lines);
    }

    // Logical order kept; each letter takes the form its joined neighbours call for (marks are
    // skipped when finding neighbours), lam-alef becomes one ligature, ZWNJ is dropped.
    private static string Shape(string s) {
        var sb = new StringBuilder(s.Length);
        for (int i = 0; i < s.Length; i++) {
            char c = s[i];
            if (c == Zwnj) continue;
            if (!forms.ContainsKey(c)) { sb.Append(c); continue; }
            int p = i - 1, n = i + 1;
            while (p >= 0 && IsMark(s[p])) p--;
            while (n < s.Length && IsMark(s[n])) n++;
            bool prev = p >= 0 && JoinsLeft(s[p]);
            int lamAlef = c == Lam && n < s.Length ? "آأإا".IndexOf(s[n]) : -1;
            if (lamAlef >= 0) {
                sb.Append((char)(0xFEF5 + 2 * lamAlef + (prev ? 1 : 0)));
                sb.Append(s, i + 1, n - i - 1);
                i = n;
                continue;
            }
            bool next = JoinsLeft(c) && n < s.Length && Joins(s[n]);
            sb.Append((char)(forms[c] + (prev && next ? 3 : next ? 2 : prev ? 1 : 0)));
        }
        return sb.ToString();
    }

    // Right-to-left line drawn left to right: letters of RTL scripts are level 1, Latin letters
    // and numbers level 2 (digits after Latin letters count as Latin, a separator between digits
    // as a digit), neutrals level 2 only between Latin letters. The line is reversed, then each
    // level 2 run is put back in its own order; marks stay after their letter, brackets at level 1
    // are mirrored.
    private static string Order(string s) {
        var type = new char[s.Length];
        char strong = 'R';
        bool rtl = false;
        for (int i = 0; i < s.Length; i++) {
            char c = s[i];
            bool digit = c >= '0' && c <= '9' || c >= '\u0660' && c <= '\u0669' || c >= '\u06F0' && c <= '\u06F9';
            bool r = !digit && (c >= '\u0590' && c <= '\u08FF' || c >= '\uFB1D' && c <= '\uFDFF' || c >= '\uFE70' && c <= '\uFEFF');
            type[i] = digit ? (strong == 'L' ? 'L' : 'D') : r ? 'R' : char.IsLetter(c) ? 'L' : 'N';
            if (r || type[i] == 'L' && !digit) strong = type[i];
            rtl |= r;
        }
        if (!rtl) return s;
        for (int i = 1; i + 1 < s.Length; i++)
            if (".,:/".IndexOf(s[i]) >= 0 && type[i - 1] == 'D' && type[i + 1] == 'D') type[i] = 'D';
        var level2 = new bool[s.Length];
        for (int i = 0; i < s.Length; i++) {
            if (type[i] != 'N') { level2[i] = type[i] != 'R'; continue; }
            int p = i - 1, n = i + 1;
            while (p >= 0 && type[p] == 'N') p--;
            while (n < s.Length && type[n] == 'N') n++;
            level2[i] = p >= 0 && n < s.Length && type[p] == 'L' && type[n] == 'L';
        }
        var sb = new StringBuilder(s.Length);
        for (int i = s.Length - 1; i >= 0; i--) {
            if (!level2[i]) {
                int b = i, m = Mirrored.IndexOf(s[i]);
                while (b > 0 && IsMark(s[b])) b--;
                if (b < i) { sb.Append(s, b, i - b + 1); i = b; }
                else sb.Append(m < 0 ? s[i] : Mirrored[m ^ 1]);
                continue;
            }
            int start = i;
            while (start > 0 && level2[start - 1]) start--;
            sb.Append(s, start, i - start + 1);
            i = start;
        }
        return sb.ToString();
    }
}
