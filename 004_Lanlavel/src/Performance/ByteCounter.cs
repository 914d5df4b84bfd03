/*
 * A ProcessingCounter whose Convert returns each sample unchanged, so its logged statistics stay
 * in the pushed units instead of seconds. Get obtains instances from Counter.Get, passing Create
 * as the factory.
 */
using System;

namespace Lanlavel.Performance
{

    public class ByteCounter : ProcessingCounter
    {
        public ByteCounter(Type type, string name)
            : base(type, name)
        { }

        public override double Convert(long tick)
        {
            return tick;
        }

        public static new Counter Create(Type type, string name)
        {
            return new ByteCounter(type, name);
        }

        public static new ByteCounter Get(Type type, string name)
        {
            return (ByteCounter)Counter.Get(type, name, Create);
        }
    }
}
