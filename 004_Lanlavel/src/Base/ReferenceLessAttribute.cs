/*
 * Declares another member-less marker attribute that may be placed only on classes and structs.
 */
using System;

namespace Lanlavel.Base
{
    [AttributeUsageAttribute(AttributeTargets.Class | AttributeTargets.Struct)]
    public class ReferenceLessAttribute : Attribute { }
}
