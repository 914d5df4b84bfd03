/*
 * Declares attributes that tie a role type to permission on a method or property. A shared
 * abstract base checks the given type in its constructor and stores it. Four thin subclasses only
 * choose where the attribute may be placed: the execute form targets methods, while the read,
 * write and read-write forms target properties. Every subclass allows multiple instances, so one
 * member can carry several attributes, one for each role type.
 */
using System;
using System.Linq;

using SYNETOR.Online2.Roles;

namespace SYNETOR.Online2.Attributes {
    /// <summary>
    /// Attribute for defining permission on executing a method (RPC)
    /// or reading/writing a property (RPX).
    /// </summary>
    /// <remarks>
    /// There may be multiple ExecuteAccessAttributes on a method
    /// (and on its implementation of a base interface method).
    /// Any of them may be set to allow execution for a certain role
    /// type, but also any of them might deny execution for a role
    /// type that another attribute has allowed.
    /// If an Execute-Access-Attribute of a role type is not set, the
    /// behaviour is undefined, in other words that either of allowing
    /// or denying execution is possible.
    /// </remarks>
    public abstract class AccessAttribute : Attribute {
        private Type p_roleType;
        public Type RoleType {
            get { return p_roleType; }
            set { p_roleType = value; }
        }

        /// <summary>
        /// Creates a new execution access attribute.
        /// </summary>
        public AccessAttribute(Type roleType) {
            // Both checks run before anything is stored, so a newly constructed attribute always
            // holds a non-null type that can be assigned to IRole, such as IRole itself or any
            // type implementing it.
            if (roleType == null) {
                throw new ArgumentNullException("Argument roleType is null!");
            }
            if (!typeof(IRole).IsAssignableFrom(roleType)) {
                throw new ArgumentException("Argument roleType is not assignable to IRole!");
            }
            this.RoleType = roleType;
        }
    }

    /// <summary>
    /// Defines an execution access permission of a certain role type
    /// on a method or property. (For example person P may read a
    /// property, a different person Q read from and write into the
    /// property, and yet another person R may not invoke the getter
    /// method for reading nor the setter method for writing to the
    /// property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ExecuteAccessAttribute : AccessAttribute {
        /// <summary>
        /// Passes the type straight to the base constructor, so the same null and IRole checks
        /// apply here as for the property attributes.
        /// </summary>
        public ExecuteAccessAttribute(Type roleType)
            : base(roleType) { }
    }

    /// <summary>
    /// Shorthand for write-permission only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class WriteAccessAttribute : AccessAttribute {
        public WriteAccessAttribute(Type roleType)
            : base(roleType) { }
    }

    /// <summary>
    /// Shorthand for read-write-permission.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ReadWriteAccessAttribute : AccessAttribute {
        public ReadWriteAccessAttribute(Type roleType)
            : base(roleType) { }
    }

    /// <summary>
    /// Shorthand for read-permission only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ReadAccessAttribute : AccessAttribute {
        public ReadAccessAttribute(Type roleType)
            : base(roleType) { }
    }
}
