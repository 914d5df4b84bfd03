/*
 * Holds an email entry's validation time, ordering number and ObjectID code.
 */
using System;
using Lanlavel.Base;

namespace SYNETOR.Online2.Interfaces {
    public class PlayerEmail {
        public DateTime Validated { get; set; }
        public int Order { get; set; }
        public ObjectID Code { get; set; }
    }
}
