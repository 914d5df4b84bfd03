/*
 * A marker attribute that carries no data or behaviour.
 */
using System;

namespace Lanlavel.Base
{
    public class UnitTested : Attribute
    {
    }
}
