/*
 * A change from one JSON text to another: O and R are the hashes of the old and the new text, and
 * Diffs holds the patch in the text form of the diff/patch engine.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SYNETOR.Online2.RPCTypes {
    [Serializable]
    public class Patch {
        public string O;
        public string R;
        public string Diffs;

        /// <summary>
        /// The SHA1 of the UTF-8 text, in hex, the same on both sides for the same text.
        /// </summary>
        public static string Hash(string json) {
            using (var sha1 = SHA1.Create()) {
                var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(json));
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }

        public static Patch Create(string oldJson, string newJson) {
            var engine = new DiffMatchPatch.diff_match_patch();
            return new Patch {
                O = Hash(oldJson),
                R = Hash(newJson),
                Diffs = engine.patch_toText(engine.patch_make(oldJson, newJson)),
            };
        }

        /// <summary>
        /// Turns the old text into the new one; throws when the result is not the text R names.
        /// </summary>
        public string Apply(string json) {
            var engine = new DiffMatchPatch.diff_match_patch();
            var result = (string)engine.patch_apply(engine.patch_fromText(Diffs), json)[0];
            if (Hash(result) != R)
                throw new InvalidOperationException("Patch " + O + " -> " + R + " does not apply");
            return result;
        }
    }
}
