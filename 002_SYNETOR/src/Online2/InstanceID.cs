/*
 * Names one server object: its ID, the interface it is reached through and a display alias.
 * Equality and hashing use the ID alone. On the wire an InstanceID is one string, the ID followed
 * by '|' and the alias when there is one, so it can also be a dictionary key in JSON.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace SYNETOR.Online2 {
    [Serializable]
    public abstract class InstanceID : IEquatable<InstanceID> {
        private const char AliasSeparator = '|';

        protected InstanceID(string id, string alias) {
            ID = id;
            Alias = alias;
        }

        public string ID { get; private set; }

        public string Alias { get; private set; }

        public abstract string FullTypeName { get; }

        public bool Equals(InstanceID other) {
            return !ReferenceEquals(other, null) && ID == other.ID;
        }

        public override bool Equals(object obj) {
            return Equals(obj as InstanceID);
        }

        public override int GetHashCode() {
            return ID == null ? 0 : ID.GetHashCode();
        }

        public static bool operator ==(InstanceID a, InstanceID b) {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(InstanceID a, InstanceID b) {
            return !(a == b);
        }

        public override string ToString() {
            return ID;
        }

        internal string ToWire() {
            return Alias == null ? ID : ID + AliasSeparator + Alias;
        }

        internal static InstanceID FromWire(Type type, string text) {
            var split = text.IndexOf(AliasSeparator);
            var id = split < 0 ? text : text.Substring(0, split);
            var alias = split < 0 ? null : text.Substring(split + 1);
            return (InstanceID)Activator.CreateInstance(type, id, alias);
        }
    }

    [Serializable]
    [TypeConverter(typeof(InstanceIDConverter))]
    public class InstanceID<T> : InstanceID {
        public InstanceID(string id) : base(id, null) { }

        public InstanceID(string id, string alias) : base(id, alias) { }

        public override string FullTypeName {
            get { return typeof(T).FullName; }
        }
    }

    /// <summary>
    /// Turns an InstanceID into its wire string and back, for values and dictionary keys alike.
    /// </summary>
    public class InstanceIDConverter : TypeConverter {
        private readonly Type type;

        public InstanceIDConverter(Type type) {
            this.type = type;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            var text = value as string;
            return text == null ? base.ConvertFrom(context, culture, value) : InstanceID.FromWire(type, text);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            var id = value as InstanceID;
            if (id != null && destinationType == typeof(string))
                return id.ToWire();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public static class ID {
        /// <summary>
        /// The InstanceID of the one object of type T that the whole server shares, such as IWorld.
        /// </summary>
        public static InstanceID<T> Global<T>() {
            return new InstanceID<T>(typeof(T).Name);
        }
    }
}
