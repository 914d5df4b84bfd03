/*
 * Declares a member-less marker attribute that may be placed only on properties.
 */
using System;

namespace Lanlavel.Base
{
    [AttributeUsageAttribute(AttributeTargets.Property)]
    public class ComputedAttribute : Attribute { }
}
