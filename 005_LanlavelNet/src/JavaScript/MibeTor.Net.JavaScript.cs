/*
 * Parses JSON text in two ways: into a tree of JSONValue objects, or as a flat stream of events
 * pushed to an IJSONListener. Both build on NextToken, which skips whitespace and reports where
 * the next token starts and how long it is, leaving the caller to move its index past it. The tree
 * parser recurses through Parse(char[], ref int, char), and every call advances one shared index.
 * String tokens are unescaped by InterpretEscapes. Numbers become int when they have no fraction
 * or exponent and fit, and double otherwise.
 */
using System;
using System.Globalization;
using System.Linq;
using Lanlavel.Base.Serialization;

namespace Lanlavel.Net.JavaScript
{
  public abstract class JSON
  {
    /// <summary>
    /// Keyword spellings that NextToken checks with Compare once the first letter has picked the
    /// keyword.
    /// </summary>
    protected static char[] trueChars = new char[] { 't', 'r', 'u', 'e' };
    protected static char[] falseChars = new char[] { 'f', 'a', 'l', 's', 'e' };
    protected static char[] nullChars = new char[] { 'n', 'u', 'l', 'l' };

    public static JSONValue ValueFrom(string s)
    {
      return new JSONString(s);
    }

    public static JSONValue ValueFrom(bool s)
    {
      return new JSONBoolean(s);
    }

    public static JSONValue ValueFrom(double s)
    {
      return new JSONDouble(s);
    }

    /// <summary>
    /// The float is widened to double, so it is stored the same way as the double overload.
    /// </summary>
    public static JSONValue ValueFrom(float s)
    {
      return new JSONDouble(s);
    }

    #region Simple parser
    /// <summary>
    /// Parses a json string
    /// </summary>
    public static JSONValue Parse(string json)
    {
      return Parse(json.ToCharArray());
    }

    /// <summary>
    /// Returns the first non-whitespace index, or json.Length if only whitespace remains; for "  x"
    /// starting at 0 it returns 2.
    /// </summary>
    protected static int SkipWhiteSpaces(char[] json, int index)
    {
      for (; index < json.Length; ++index)
      {
        var c = json[index];
        if (!Char.IsWhiteSpace(c))
          break;
      }
      return index;
    }

    /// <summary>
    /// Returns false without reading when fewer than what.Length chars remain, so "tru" at the end
    /// of the input fails instead of running past the array.
    /// </summary>
    protected static bool Compare(char[] text, int start, char[] what)
    {
      if (text.Length - start < what.Length)
        return false;
      for (int i = 0; i < what.Length; i++, start++)
        if (text[start] != what[i])
          return false;
      return true;
    }

    /// <summary>
    /// Returns the token length and sets start to its first char, or returns -1 at end of input; it
    /// never changes the caller's index itself.
    /// </summary>
    protected static int NextToken(char[] json, int index, out int start)
    {
      // Remove spaces
      start = index = SkipWhiteSpaces(json, index);
      if (index >= json.Length)
        return -1;

      var es = json[index];
      switch (es)
      {
        case ',':
        case ':':
        case '[':
        case ']':
        case '{':
        case '}':
          return 1;

        case '"':
        case '\'':
          // A backslash skips the following char, so an escaped quote does not close the string;
          // only the same quote char that opened it does. The length counts both quotes: "ab" at 0
          // stops at index 3 and returns 4.
          while (++index < json.Length)
          {
            var c = json[index];
            if (c == '\\')
              ++index;
            else if (c == es)
              break;
          }
          return (index - start) + 1;

        // The first letter picks the keyword and Compare checks the whole word; "trueX" still
        // returns 4, and the following 'X' is rejected on the next call.
        case 't':
          if (Compare(json, index, trueChars))
            return trueChars.Length;
          throw new JSONException("Unexpected sequence. Expected 'true'.");
        case 'n':
          if (Compare(json, index, nullChars))
            return nullChars.Length;
          throw new JSONException("Unexpected sequence. Expected 'null'.");
        case 'f':
          if (Compare(json, index, falseChars))
            return falseChars.Length;
          throw new JSONException("Unexpected sequence. Expected 'false'.");
        case '-':
        case '.':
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
          // Digits, e/E, '.', '-' and '+' are taken in any order; whether the text is a valid
          // number is left to int.TryParse and double.Parse. The stopping char is excluded: "12,"
          // returns 2.
          while (++index < json.Length)
          {
            var c = json[index];
            if (!Char.IsDigit(c) && c != 'E' && c != 'e' && c != '.' && c != '-' && c != '+')
              break;
          }
          return (index - start);
        default:
          throw new JSONException("Unexpected character in JSON: " + es);
      }
    }

    /// <summary>
    /// Parses one value from index 0; any text after that value is not read.
    /// </summary>
    public static JSONValue Parse(char[] json)
    {
      int index = 0;
      return Parse(json, ref index);
    }

    /// <summary>
    /// Any token of length one passes, which includes a single digit such as 5, so callers compare
    /// the returned char themselves. The index ends just past the token.
    /// </summary>
    protected static char GetPunctuation(char[] json, ref int index)
    {
      int start;
      var s = NextToken(json, index, out start);
      if (s != 1)
        throw new JSONException("Expected punctuation at " + index);
      index = start + s;
      return json[start];
    }

    /// <summary>
    /// Parses json from the json string beginning at index, which
    /// is updated during the call.
    /// 
    /// endChar is '\0' if there is not expectation, otherwiser, encounted
    /// this char will result in a return of null with skip of this
    /// character.
    /// </summary>
    public static JSONValue Parse(char[] json, ref int index, char endChar = '\0')
    {
      int start;
      // Remove spaces
      var s = NextToken(json, index, out start);
      // Null here means the input ran out before a value started.
      if (s < 0)
        return null;
      index = start + s;
      var c = json[start];
      switch (c)
      {
        case ']':
        case '}':
          // A closing bracket that matches endChar returns null, which the object and array loops
          // treat as their end. For "[]", the element parse sees ']' with endChar ']' and the
          // array stays empty.
          if (json[start] == endChar)
          {
            return null;
          }
          throw new JSONException("Unexpected character: " + json[start]);

        case '"':
        case '\'':
          // Drops the opening and closing quotes before unescaping.
          var text = new String(json, start + 1, s - 2);
          return new JSONString(InterpretEscapes(text));

        // Values
        case 't':
          // NextToken has already checked the full keyword, so the first char is enough to choose
          // the value.
          return new JSONBoolean(true);
        case 'f':
          return new JSONBoolean(false);
        case 'n':
          return new JSONNull();

        case '-':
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
        case '.':
          var intText = new String(json, start, s);
          int intValue;
          // "12" becomes JSONInt 12. "3000000000" does not fit an int and becomes JSONDouble, and
          // "1e2" has an exponent and becomes JSONDouble 100.
          if (intText.IndexOf('.') < 0 && intText.IndexOf('e') < 0 && intText.IndexOf('E') < 0 && int.TryParse(intText, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
            return new JSONInt(intValue);
          return new JSONDouble(double.Parse(intText, CultureInfo.InvariantCulture));

        // JSON Objects

        case '{':
          var jsonObject = new JSONObject();
          // i counts members, so only members after the first must be preceded by a comma.
          for (int i = 0; true; ++i)
          {
            // The problem is that no punctuation is written
            // to output
            if (i > 0)
            {
              var punctuation = GetPunctuation(json, ref index);
              if (punctuation == '}')
                break;
              if (punctuation != ',')
                throw new JSONException(
                  "Unexpected character at " + index);
            }

            // The key is parsed as any value with endChar '}', so "{}" ends here with an empty
            // object.
            var stringKey = Parse(json, ref index, '}');
            if (stringKey == null)
              break;
            var punctutationColon = GetPunctuation(json, ref index);
            if (punctutationColon != ':')
              throw new JSONException("Expected key-value separator at " + index);

            // The value is parsed without an endChar, so a '}' in value position throws.
            var val = Parse(json, ref index);

            jsonObject.Set(stringKey.ToJSONString().ToString(), val);
          }
          return jsonObject;

        case '[':
          var jsonArray = new JSONArray();
          for (int i = 0; true; ++i)
          {
            // The problem is that no punctuation is written
            // to output
            if (i > 0)
            {
              var punctuation = GetPunctuation(json, ref index);
              if (punctuation == ']')
                break;
              if (punctuation != ',')
                throw new JSONException(
                  "Unexpected character at " + index);
            }
            // val null if empty or end
            var val = Parse(json, ref index, ']');
            if (val == null)
              break;
            jsonArray.Add(val);
          }
          return jsonArray;
        default:
          throw new JSONException("Invalid token");
      }
    }

    /// <summary>
    /// Input without a backslash is returned unchanged and no buffer is allocated.
    /// </summary>
    public static string InterpretEscapes(string s)
    {
      if (s.IndexOf('\\') >= 0)
      {
        // One pass from left to right, so an escaped backslash never starts another escape.
        var buf = new System.Text.StringBuilder(s.Length);
        for (int i = 0; i < s.Length; i++)
        {
          var c = s[i];
          // A backslash as the last char has nothing to escape and is copied as is.
          if (c != '\\' || i + 1 == s.Length)
          {
            buf.Append(c);
            continue;
          }
          c = s[++i];
          switch (c)
          {
            case 'b': buf.Append('\b'); break;
            case 'f': buf.Append('\f'); break;
            case 'n': buf.Append('\n'); break;
            case 'r': buf.Append('\r'); break;
            case 't': buf.Append('\t'); break;
            case '\'':
            case '"':
            case '\\':
            case '/': buf.Append(c); break;
            case 'u':
              buf.Append((char)int.Parse(s.Substring(i + 1, 4), NumberStyles.HexNumber));
              i += 4;
              break;
            // An unknown escape is kept with its backslash, so "\q" stays "\q".
            default: buf.Append('\\').Append(c); break;
          }
        }
        s = buf.ToString();
      }
      return s;
    }

    #endregion

    #region Listener parser

    public static void Parse(string json, IJSONListener listener)
    {
      Parse(json.ToCharArray(), listener);
    }

    /// <summary>
    /// Emits one listener call per token in input order. Commas and colons are dropped, and nesting
    /// is not checked, so an unmatched '}' still calls EndObject.
    /// </summary>
    public static void Parse(char[] json, IJSONListener listener)
    {
      for (int i = 0; true;)
      {
        int start;
        var s = NextToken(json, i, out start);
        if (s < 0)
          return;

        i = start + s;
        // No default case is needed because NextToken throws on any other first char.
        switch (json[start])
        {
          case '{':
            listener.BeginObject();
            break;

          case '}':
            listener.EndObject();
            break;

          case '[':
            listener.BeginArray();
            break;

          case ']':
            listener.EndArray();
            break;

          case ',':
          case ':':
            break;

          case '"':
          case '\'':
            listener.String(InterpretEscapes(new String(json, start + 1, s - 2)));
            break;

          case '-':
          case '.':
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
            var str = new String(json, start, s);
            int number;
            if (str.IndexOf('.') < 0 && str.IndexOf('e') < 0 && str.IndexOf('E') < 0 && int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
              listener.Number(number);
            else
              listener.Number(double.Parse(str, CultureInfo.InvariantCulture));
            break;

          case 't':
          case 'f':
            listener.Boolean(json[start] == 't');
            break;

          case 'n':
            listener.Null();
            break;
        }
      }
    }
    #endregion
  }
}
