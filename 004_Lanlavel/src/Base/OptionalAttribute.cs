/*
 * Declares a member-less marker attribute that may be placed only on method parameters.
 */
using System;

namespace Lanlavel.Base
{
    [AttributeUsageAttribute(AttributeTargets.Parameter)]
    public class OptionalAttribute : Attribute { }
}
