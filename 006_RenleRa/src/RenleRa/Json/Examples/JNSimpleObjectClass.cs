/*
 * Plain data classes with public auto-properties, which Json.NET writes and reads by property
 * name. JNSubClassModel adds one string property to the base set.
 */
using System.Collections.Generic;

namespace RenleRa.Json.Examples
{
    /// <summary>
    /// data class
    /// </summary>
    public class JNSimpleObjectModel
    {
        public int IntValue
        {
            get;
            set;
        }

        public float FloatValue
        {
            get;
            set;
        }

        public string StringValue
        {
            get;
            set;
        }

        /// <summary>
        /// There is no initializer, so IntList stays null unless it is assigned or filled by
        /// deserialization.
        /// </summary>
        public List<int> IntList
        {
            get;
            set;
        }

        public JNObjectType ObjectType
        {
            get;
            set;
        }
    }

    /// <summary>
    /// inherit class
    /// </summary>
    public class JNSubClassModel : JNSimpleObjectModel
    {
        public string SubClassStringValue
        {
            get;
            set;
        }
    }
}
