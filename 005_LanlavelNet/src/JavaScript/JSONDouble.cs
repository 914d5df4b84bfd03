/*
 * Holds a double as a JSON number and formats every textual form with the invariant culture, so
 * 1.5 stays "1.5" under any locale.
 */
using System.Globalization;

namespace Lanlavel.Net.JavaScript
{
	public class JSONDouble : JSONNumber
	{
		protected double content;
		
		public JSONDouble (double content)
		{
			this.content = content;
		}

		public override string ToJSONString ()
		{
			return content.ToString (CultureInfo.InvariantCulture);
		}
		
		public override int ToJSONInteger ()
		{
			// The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
			return (int) content;
		}
		
		public override double ToJSONDouble ()
		{
			return content;
		}
		
		public override object Box ()
		{
			return content;
		}

		public override string ToJSON ()
		{
			return content.ToString (CultureInfo.InvariantCulture);
		}
		
		public override string ToString ()
		{
			return content.ToString (CultureInfo.InvariantCulture);
		}
	}
}
