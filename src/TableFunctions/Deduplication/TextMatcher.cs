/*
 * Scores how alike two free-text values are as a number from 0 to 1, for use in deduplication.
 * Match tokenizes both texts, fills a word-by-word similarity grid in instance fields, takes the
 * best score for each token of the shorter list and averages them. Word scores come from
 * ScoreWords, which turns the Damerau-Levenshtein distance into a ratio, unless the initials
 * option first matches a lone letter against a word. The fields are overwritten on each Match
 * call, so one instance holds the state of only one call at a time.
 */
using System;
using System.Text;

namespace Vallerio.DataSlave.TableFunctions.Deduplication {
    /// <summary>
    /// Needs no setup beyond the optional InitialsOptimisation flag; ScoreWords is virtual, so a
    /// subclass can change the word measure while keeping the tokenizing and averaging.
    /// </summary>
    public class TextMatcher {

        #region Property

        private bool _initialsOptimisation = false;
        /// <summary>
        /// When true, a one-letter token scores 1 against any longer token with the same first
        /// letter, so "j" and "john" count as equal.
        /// </summary>
        public bool InitialsOptimisation {
            get { return this._initialsOptimisation; }
            set { this._initialsOptimisation = value; }
        }
        
        #endregion

        #region Method

        /// <summary>
        /// Example: "Martin Jean" against "Jean-Pierre Martin" gives left ["martin","jean"] and
        /// right ["jean","pierre","martin"]; each left token finds a score of 1, so the result is
        /// (1+1)/2 = 1. A null text throws in Tokenize.
        /// </summary>
        public float Match(string text1, string text2) {
            this._leftTokens = TextMatcher.Tokenize(text1);
            this._rightTokens = TextMatcher.Tokenize(text2);

            // A text made only of separators yields no tokens, and averaging over zero matches
            // would divide by zero, so either side being empty scores 0.
            if (this._leftTokens.Length == 0 || this._rightTokens.Length == 0) {
                return 0;
            }

            // make left always the smaller token array.
            string[] swap;
            // Averaging runs over the left side only, so after this swap the extra tokens of the
            // longer text never lower the score.
            if (this._leftTokens.Length > this._rightTokens.Length) {
                swap = this._leftTokens;
                this._leftTokens = this._rightTokens;
                this._rightTokens = swap;
            }

            int leftCount = this._leftTokens.Length;
            int rightCount = this._rightTokens.Length;

            // Holds ScoreWords results, each from 0 to 1 because the distance never exceeds the
            // longer word's length.
            this._cost = new float[leftCount, rightCount];

            for (int i = 0; i < leftCount; i++) {
                for (int j = 0; j < rightCount; j++) {
                    this._cost[i, j] = this.GetWordsScore(this._leftTokens[i], this._rightTokens[j]);
                }
            }

            float[] matches = new float[this._leftTokens.Length];
            int bestMatchIndex = -1;
            for (int i = 0; i < leftCount; i++) {
                // Starts below any possible score so the first column always becomes the best;
                // rightCount is at least 1 here.
                float bestMatch = float.MinValue;

                for (int j = 0; j < rightCount; j++) {
                    if (this._cost[i, j] > bestMatch) {
                        bestMatch = this._cost[i, j];
                        bestMatchIndex = i;
                    }
                }

                matches[i] = bestMatch;
                this._cost[i, bestMatchIndex] = 0;
            }

            // Sums the best score of each left token and divides by their count, so the result
            // stays within 0 to 1.
            float result = 0;
            for (int i = 0; i < matches.Length; i++) {
                result += matches[i];
            }

            result /= matches.Length;
            return result;
        }

        /// <summary>
        /// Tokens are already lowercase from Tokenize, so comparing first characters needs no case
        /// folding.
        /// </summary>
        private float GetWordsScore(string word1, string word2) {
            if (this._initialsOptimisation) {
                // Applies only when exactly one side is a single letter; two one-letter tokens
                // fall through to ScoreWords.
                if ((word1.Length == 1 && word2.Length > 1) || (word2.Length == 1 && word1.Length > 1)) {
                    if (word1[0] == word2[0]) {
                        return 1;
                    }
                }
            }

            return this.ScoreWords(word1, word2);
        }

        /// <summary>
        /// Example: "martin" against "martyn" has distance 1 and longer length 6, giving 1 - 1/6 ≈
        /// 0.83; identical words give 1. Tokens are never empty, so the length is at least 1.
        /// </summary>
        public virtual float ScoreWords(string word1, string word2) {
            float length = (word1.Length > word2.Length) ? word1.Length : word2.Length;
            float d = TextMatcher.DamerauLevenshteinDistance(word1, word2);
            return 1 - d / length;
        }

        #endregion


        #region Static

        #region Mins

        /// <summary>
        /// Three-way minimum used by both distance tables to pick the cheapest edit.
        /// </summary>
        public static int Min(int value1, int value2) {
            return System.Math.Min(value1, value2);
        }

        public static int Min(int value1, int value2, int value3) {
            return TextMatcher.Min(System.Math.Min(value1, value2), value3);
        }

        #endregion

        #region Data

        #region Levenshtein Distance

        /// <summary>
        /// Plain edit distance with insert, delete and substitute each costing 1; "kitten" to
        /// "sitting" gives 3.
        /// </summary>
        public static int LevenshteinDistance(string word1, string word2) {
            
            // The extra row and column hold the empty prefix, so d[i, j] is the distance between
            // the first i characters of word1 and the first j of word2.
            int[,] d = new int[word1.Length + 1, word2.Length + 1];

            // Turning a prefix into the empty string takes one deletion per character, which seeds
            // the edges of the table.
            for (int i = 0; i <= word1.Length; i++) {
                d[i, 0] = i;
            }

            for (int j = 0; j <= word2.Length; j++) {
                d[0, j] = j;
            }

            for (int i = 1; i <= word1.Length; i++) {
                for (int j = 1; j <= word2.Length; j++) {
                    int cost = (word1[i - 1] == word2[j - 1]) ? 0 : 1;

                    d[i, j] = TextMatcher.Min(
                        d[i - 1, j] + 1,
                        d[i, j - 1] + 1,
                        d[i - 1, j - 1] + cost
                        );
                }
            }

            return d[word1.Length, word2.Length];

        }

        #endregion

        #region Damerau Levenshtein Distance

        /// <summary>
        /// Same table as LevenshteinDistance plus a transposition step; "ab" to "ba" gives 1 here
        /// but 2 without it.
        /// </summary>
        public static int DamerauLevenshteinDistance(string word1, string word2) {
            int[,] d = new int[word1.Length + 1, word2.Length + 1];

            for (int i = 0; i <= word1.Length; i++) {
                d[i, 0] = i;
            }

            for (int j = 0; j <= word2.Length; j++) {
                d[0, j] = j;
            }

            for (int i = 1; i <= word1.Length; i++) {
                for (int j = 1; j <= word2.Length; j++) {
                    int cost = (word1[i - 1] == word2[j - 1]) ? 0 : 1;

                    d[i, j] = TextMatcher.Min(
                        d[i - 1, j] + 1,        // deletion
                        d[i, j - 1] + 1,        // insertion
                        d[i - 1, j - 1] + cost  // substitution
                        );

                    // transpostion
                    if (i > 1 && j > 1) {
                        // Two neighbouring characters appear swapped, so the value two steps back
                        // diagonally plus cost is allowed. For "ab" against "ba" at i = j = 2 the
                        // cost is 1 and d[0,0] is 0, which lowers d[2,2] from 2 to 1.
                        if (word1[i - 1] == word2[j - 2] && word1[i - 2] == word2[j - 1]) {
                            d[i, j] = TextMatcher.Min(d[i, j], d[i - 2, j - 2] + cost);
                        }
                    }
                }
            }

            return d[word1.Length, word2.Length];
        }

        #endregion

        #region Tokenize

        /// <summary>
        /// Splits text into lowercase tokens of ASCII letters and digits, folding the listed
        /// accented letters to plain ones; "Jean-Pierre O'Brien" gives ["jean","pierre","obrien"].
        /// </summary>
        public static string[] Tokenize(string text) {
            System.Collections.ArrayList result = new System.Collections.ArrayList();
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            for (int i = 0; i < text.Length; i++) {
                char c = text[i];
                switch (c) {
                    // Apostrophes are dropped without ending the token, so a name such as "D'Arcy"
                    // stays one token.
                    case '\'':
                    case '’':
                        break;

                    case 'A': case 'a':
                        builder.Append('a');
                        break;

                    case 'B': case 'b':
                        builder.Append('b');
                        break;

                    case 'C': case 'c':
                        builder.Append('c');
                        break;

                    case 'D': case 'd':
                        builder.Append('d');
                        break;

                    case 'E': case 'e':
                        builder.Append('e');
                        break;

                    case 'F': case 'f':
                        builder.Append('f');
                        break;

                    case 'G': case 'g':
                        builder.Append('g');
                        break;

                    case 'H': case 'h':
                        builder.Append('h');
                        break;

                    case 'I': case 'i':
                        builder.Append('i');
                        break;

                    case 'J': case 'j':
                        builder.Append('j');
                        break;

                    case 'K': case 'k':
                        builder.Append('k');
                        break;

                    case 'L': case 'l':
                        builder.Append('l');
                        break;

                    case 'M': case 'm':
                        builder.Append('m');
                        break;

                    case 'N': case 'n':
                        builder.Append('n');
                        break;

                    case 'O': case 'o':
                        builder.Append('o');
                        break;

                    case 'P': case 'p':
                        builder.Append('p');
                        break;

                    case 'Q': case 'q':
                        builder.Append('q');
                        break;

                    case 'R': case 'r':
                        builder.Append('r');
                        break;

                    case 'S': case 's':
                        builder.Append('s');
                        break;

                    case 'T': case 't':
                        builder.Append('t');
                        break;

                    case 'U': case 'u':
                        builder.Append('u');
                        break;

                    case 'V': case 'v':
                        builder.Append('v');
                        break;

                    case 'W': case 'w':
                        builder.Append('w');
                        break;

                    case 'X': case 'x':
                        builder.Append('x');
                        break;

                    case 'Y': case 'y':
                        builder.Append('y');
                        break;

                    case 'Z': case 'z':
                        builder.Append('z');
                        break;

                    // Digits are kept as they are and belong to the same token as adjacent
                    // letters, so "A4" becomes "a4".
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        builder.Append(c);
                        break;

                    case 'À': case 'Á':
                    case 'Â': case 'Ä': case 'à':
                    case 'á': case 'â': case 'ä':
                        builder.Append('a');
                        break;

                    case 'È': case 'É':
                    case 'Ê': case 'Ë': case 'è':
                    case 'é': case 'ê': case 'ë':
                        builder.Append('e');
                        break;

                    case 'Ì': case 'Í': case 'í':
                    case 'Î': case 'Ï': case 'ì':
                    case 'î': case 'ï':
                        builder.Append('i');
                        break;

                    case 'Ò': case 'Ó': case 'ó':
                    case 'Ô': case 'Ö': case 'ò':
                    case 'ô': case 'ö':
                        builder.Append('o');
                        break;

                    case 'Ù': case 'Ú': case 'ú':
                    case 'Û': case 'Ü': case 'ù':
                    case 'û': case 'ü':
                        builder.Append('u');
                        break;

                    case 'Ç': case 'ç':
                        builder.Append('c');
                        break;

                    case 'ñ':
                        builder.Append('n');
                        break;

                    // Ligatures expand to two letters, so the token grows by one character more
                    // than the input.
                    case 'œ':
                        builder.Append("oe");
                        break;

                    case 'Æ':
                        builder.Append("ae");
                        break;

                    // Any character not listed above, including spaces, punctuation and unlisted
                    // accented letters, ends the current token; runs of them produce no empty
                    // tokens.
                    default:
                        if (builder.Length > 0) {
                            result.Add(builder.ToString());
                            builder = new System.Text.StringBuilder();
                        }
                        break;
                }
            }

            // Flushes the last token, which no separator follows when the text ends in a letter or
            // digit.
            if (builder.Length > 0) {
                result.Add(builder.ToString());
            }

            // ToArray with a type returns an Array, which the cast turns into the string[] Match
            // uses.
            return (string[])result.ToArray(typeof(string));
        }

        #endregion

        #endregion
        #endregion


        #region Members

        /// <summary>
        /// Per-call working state written by Match: the two token lists after swapping and the grid
        /// of word scores.
        /// </summary>
        private string[] _leftTokens;
        private string[] _rightTokens;
        private float[,] _cost;

        #endregion
    }
}
