/*
 * Data types for a text-difference engine. A Diff pairs an Operation with a piece of text, and a
 * Patch groups a list of Diffs with start and length numbers. Two small extensions give lists and
 * strings the splice call and the end-exclusive substring call. Diffs compare by value, so two
 * with the same operation and text are equal and hash alike.
 */
using System;
using System.Collections.Generic;

namespace DiffMatchPatch {
    internal static class CompatibilityExtensions {
        // These exist to make porting from Java easier
        public static List<T> Splice<T>(this List<T> input, int start, int count, params T[] objects) {
            // Removes count items from start, inserts the given objects there and returns the
            // removed ones: [a,b,c,d].Splice(1,2,x) returns [b,c] and leaves [a,x,d].
            List<T> deletedItems = input.GetRange(start, count);
            input.RemoveRange(start, count);
            input.InsertRange(start, objects);
            return deletedItems;
        }

        public static string JavaSubstring(this string s, int begin, int end) {
            // The second argument is an exclusive end index, not a length:
            // "hello".JavaSubstring(1,3) gives "el".
            return s.Substring(begin, end - begin);
        }
    }
    /// <summary>
    /// Class representing one diff operation.
    /// </summary>
    public class Diff {
        public Operation operation;
        // One of: Operation.INSERT, Operation.DELETE or Operation.EQUAL.
        public string text;
        // The text associated with this diff operation.

        /// <summary>
        /// Constructor.  Initializes the diff with the provided values.
        /// </summary>
        /// <param name="operation">One of INSERT, DELETE or EQUAL</param>
        /// <param name="text">The text being applied</param>
        public Diff(Operation operation, string text) {
            // Construct a diff with the specified operation and text.
            this.operation = operation;
            this.text = text;
        }

        /// <summary>
        /// Display a human-readable version of this Diff.
        /// </summary>
        /// <returns>text version</returns>
        public override string ToString() {
            // Newlines are shown as the pilcrow sign so the result stays on one line; text a,
            // newline, b appears as a¶b.
            string prettyText = this.text.Replace('\n', '\u00b6');
            return "Diff(" + this.operation + ",\"" + prettyText + "\")";
        }

        /// <summary>
        /// Is this Diff equivalent to another Diff?
        /// </summary>
        /// <returns>true if equal</returns>

        public override bool Equals(Object obj) {
            // If parameter is null return false.
            if (obj == null) {
                return false;
            }

            // If parameter cannot be cast to Diff return false.
            Diff other = obj as Diff;
            if ((object)other == null) {
                return false;
            }

            return (other.operation == this.operation) && (other.text == this.text);
        }

        /// <summary>
        ///  Is this Diff equivalent to another Diff?
        /// </summary>
        /// <returns>true if equal</returns>

        public bool Equals(Diff obj) {
            // If parameter is null return false.
            if ((object)obj == null) {
                return false;
            }

            return (obj.operation == this.operation) && (obj.text == this.text);
        }

        /// <summary>
        /// returns hashcode with which this Diff can be 
        /// found in a dictionary
        /// </summary>
        public override int GetHashCode() {
            // XOR of the two hashes makes equal diffs hash alike, as Equals requires.
            return text.GetHashCode() ^ operation.GetHashCode();
        }
    }

    /// <summary>
    /// Class representing one patch operation.
    /// </summary>
    public class Patch {
        public List<Diff> diffs;
        public int start1;
        public int start2;
        public int length1;
        public int length2;

        public Patch() {
            // Starts with an empty list so diffs can be added without a null check.
            this.diffs = new List<Diff>();
        }
    }
}
